// Stand-in for the ABP package not served here (Volo.Abp.Settings): only the members that the
// module, its example and its tests call. Values come from the configuration's "Settings:NAME".
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings
{
    public class SettingDefinition
    {
        public string Name { get; }

        public string? DefaultValue { get; }

        public SettingDefinition(string name, string? defaultValue = null)
        {
            Name = name;
            DefaultValue = defaultValue;
        }
    }

    public interface ISettingDefinitionContext
    {
        void Add(params SettingDefinition[] definitions);
    }

    /// <summary>
    /// Every module's subclass is registered under this type by ABP's conventional registration.
    /// </summary>
    [ExposeServices(typeof(SettingDefinitionProvider))]
    public abstract class SettingDefinitionProvider : ITransientDependency
    {
        public abstract void Define(ISettingDefinitionContext context);
    }

    public interface ISettingProvider
    {
        Task<string?> GetOrNullAsync(string name);
    }

    public class SettingProvider : ISettingProvider, ISettingDefinitionContext, ITransientDependency
    {
        private readonly Dictionary<string, SettingDefinition> _definitions = new();
        private readonly IConfiguration _configuration;

        public SettingProvider(IEnumerable<SettingDefinitionProvider> providers, IConfiguration configuration)
        {
            _configuration = configuration;
            foreach (var provider in providers)
                provider.Define(this);
        }

        public void Add(params SettingDefinition[] definitions)
        {
            foreach (var definition in definitions)
                _definitions[definition.Name] = definition;
        }

        public Task<string?> GetOrNullAsync(string name)
        {
            if (!_definitions.TryGetValue(name, out var definition))
                throw new AbpException("Undefined setting: " + name);

            return Task.FromResult(_configuration["Settings:" + name] ?? definition.DefaultValue);
        }
    }
}
