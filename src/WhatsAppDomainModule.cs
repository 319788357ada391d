/*
 * ABP module for the WhatsApp domain layer, built on the DDD and shared modules.
 */
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace EvviRel.WhatsApp;

[DependsOn(
    typeof(AbpDddDomainModule),
    typeof(WhatsAppDomainSharedModule)
)]
public class WhatsAppDomainModule : AbpModule
{
}
