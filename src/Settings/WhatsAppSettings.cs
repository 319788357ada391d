/*
 * Setting name constants, each namespaced with "WhatsApp.". The definition provider registers
 * these names and MessageManager reads them.
 */
namespace EvviRel.WhatsApp.Settings;

public static class WhatsAppSettings
{
    public const string GroupName = "WhatsApp";
    public const string LocalPhoneNumberRegex = "WhatsApp.LocalPhoneNumberRegex";
    /// <summary>
    /// The key string reads "CountryCode" but holds a regex pattern.
    /// </summary>
    public const string CountryCodeRegex = "WhatsApp.CountryCode";
    /// <summary>
    /// This value is stored verbatim as PhoneNumber.CountryCode and concatenated directly before
    /// the number, so any leading "+" must be part of the setting.
    /// </summary>
    public const string DefaultLocalNumbersCountryCode = "WhatsApp.DefaultLocalNumbersCountryCode";
    public const string WaApiBaseUrl = "WhatsApp.WaApiBaseUrl";
    public const string WaApiInstanceName = "WhatsApp.WaApiInstanceName";
    public const string WaApiInstanceId = "WhatsApp.WaApiInstanceId";
    public const string WaApiKey = "WhatsApp.WaApiKey";
    public const string ApiKey = "WhatsApp.ApiKey";
    public const string ApiSecret = "WhatsApp.ApiSecret";
    public const string WelcomeMessageTemplate = "WhatsApp.WelcomeMessageTemplate";
}
