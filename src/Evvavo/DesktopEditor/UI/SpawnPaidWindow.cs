/*
 * Opens a license purchase page in the system browser. The first page is chosen when the language
 * setting is exactly "ru", and the second for any other value.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class SpawnPaidWindow : MonoBehaviour {
        private const string LicensesSiteRu = "https://shop.example/BuyLicenseRU";
        private const string LicensesSiteEn = "https://shop.example/BuyLicense";

        public void OpenLicenses()
        {
            if (Settings.Instance.Language == "ru")
            {
                Application.OpenURL(LicensesSiteRu);    
            }
            else
            {
                Application.OpenURL(LicensesSiteEn);
            }
        }
    }
}
