using System.Text.RegularExpressions;

namespace Evvavo
{
    public partial class InputFieldIpValidation
    {
        private const string Octet = "(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])";

        /// <summary>The beginning of an IPv4 address with an optional port: "192.168.", "10.0.0.1:77".</summary>
        private static readonly Regex AddressStart = new Regex($@"^(({Octet}\.){{0,3}}{Octet}?|({Octet}\.){{3}}{Octet}:[0-9]{{0,5}})$");

        /// <summary>Takes a typed character only if the text stays the beginning of an address; '\0' refuses it.</summary>
        private char OnValidateInput(string text, int charIndex, char addedChar)
            => AddressStart.IsMatch(text.Insert(charIndex, addedChar.ToString())) ? addedChar : '\0';
    }
}
