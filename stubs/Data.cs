// Stand-in for the ABP packages not served here (Volo.Abp.Data, Volo.Abp.Guids,
// Volo.Abp.MultiTenancy): only the members that the module, its example and its tests call.
using System;
using System.Collections.Generic;

namespace Volo.Abp.Data
{
    public interface IHasExtraProperties
    {
        Dictionary<string, object?> ExtraProperties { get; }
    }

    public static class HasExtraPropertiesExtensions
    {
        public static TSource SetProperty<TSource>(this TSource source, string name, object? value)
            where TSource : IHasExtraProperties
        {
            source.ExtraProperties[name] = value;
            return source;
        }
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SimpleGuidGenerator : IGuidGenerator
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }
}
