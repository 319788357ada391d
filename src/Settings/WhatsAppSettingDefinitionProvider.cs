/*
 * Registers ten WhatsApp setting keys with ABP, with no default values. Until a value is
 * configured, GetOrNullAsync returns null for each of them. For the two regex keys, null sends
 * MessageManager down its branch that keeps the raw number. The keys cover phone parsing, the
 * external WhatsApp API connection, credentials and a welcome message template.
 */
using Volo.Abp.Settings;

namespace EvviRel.WhatsApp.Settings
{
    public class WhatsAppSettingDefinitionProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
            context.Add(
                new SettingDefinition(WhatsAppSettings.LocalPhoneNumberRegex),
                new SettingDefinition(WhatsAppSettings.CountryCodeRegex),
                new SettingDefinition(WhatsAppSettings.DefaultLocalNumbersCountryCode),
                new SettingDefinition(WhatsAppSettings.WaApiBaseUrl),
                new SettingDefinition(WhatsAppSettings.WaApiInstanceName),
                new SettingDefinition(WhatsAppSettings.WaApiInstanceId),
                new SettingDefinition(WhatsAppSettings.WaApiKey),
                new SettingDefinition(WhatsAppSettings.ApiKey),
                new SettingDefinition(WhatsAppSettings.ApiSecret),
                new SettingDefinition(WhatsAppSettings.WelcomeMessageTemplate)
            );
        }
    }
}
