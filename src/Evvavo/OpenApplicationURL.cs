/*
 * Opens a link through Application.OpenURL. When EnableMultiLanguageLink is on, it picks the link
 * by Settings.Instance.Language; otherwise it uses DefaultLink.
 */
using UnityEngine;
using Application = UnityEngine.Application;

namespace Evvavo
{
    /// <summary>
    /// Открывает ссылку, выбранную по языку интерфейса.
    /// </summary>
    public class OpenApplicationURL : MonoBehaviour
    {
        public string DefaultLink;
        public string RussianLink;
        public string EnglishLink;
        public string ChineseLink;
        public string ArabicLink;

        public bool EnableMultiLanguageLink = true;

        public void Open()
        {
            string link = EnableMultiLanguageLink ? GetLocalizedLink() : DefaultLink;
            if (string.IsNullOrEmpty(link))
            {
                Debug.LogError("URL is not valid", this);
            }
            Application.OpenURL(link);
        }

        /// <summary>
        /// Codes "ru", "en", "cn" and "ar" pick their own field unless that field is empty; any
        /// other code, or an empty field, gives DefaultLink.
        /// </summary>
        private string GetLocalizedLink()
        {
            return Settings.Instance.Language switch
            {
                "ru" => string.IsNullOrEmpty(RussianLink) ? DefaultLink : RussianLink,
                "en" => string.IsNullOrEmpty(EnglishLink) ? DefaultLink : EnglishLink,
                "cn" => string.IsNullOrEmpty(ChineseLink) ? DefaultLink : ChineseLink,
                "ar" => string.IsNullOrEmpty(ArabicLink) ? DefaultLink : ArabicLink,
                _ => DefaultLink
            };
        }
    }
}
