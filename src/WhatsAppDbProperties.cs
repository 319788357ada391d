/*
 * Database naming for the module: a mutable table prefix and schema, plus a constant connection
 * string name.
 */
namespace EvviRel.WhatsApp;

public static class WhatsAppDbProperties
{
    public static string DbTablePrefix { get; set; } = "WhatsApp";

    public static string? DbSchema { get; set; } = null;

    public const string ConnectionStringName = "WhatsApp";
}
