/*
 * Looks up a localized string by key in the global view model's language resources. It returns the
 * key itself when the instance or its resources are missing or the key is absent.
 */
using DaliGatewayConfiguration.Models.ViewModel;

namespace DaliGatewayConfiguration.Common
{
    public static class LangHelper
  {


        public static string Lang(string key)
        {
            if (GlobalDataViewModel.Instance?.LanguageResources == null)
            {
                return key;
            }
            if (!GlobalDataViewModel.Instance.LanguageResources.Contains(key))
            {
                return key;
            }
            // A key that is present but has a null value returns null, not the key.
            return GlobalDataViewModel.Instance.LanguageResources[key]?.ToString();
        }
    }
}
