using Volo.Abp.Settings;

namespace EvviRel.WhatsApp.Settings
{
    public class WhatsAppSettingDefinitionProvider : SettingDefinitionProvider
    {
        /// <summary>
        /// This provider registers no setting definitions.
        /// </summary>
        public override void Define(ISettingDefinitionContext context)
        {
        }
    }
}
