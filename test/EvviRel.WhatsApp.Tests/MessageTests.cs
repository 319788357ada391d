/*
 * Tests the WhatsApp domain module end to end through its services. Most tests build a fresh
 * application with StartAsync, so the singleton in-memory repository starts empty each time, and
 * settings go in as command-line arguments that the setting provider reads under Settings:NAME.
 * The Manager and Repository helpers resolve services from that application. The tests cover
 * number normalization, forward-only status changes and their events, the pending-to-sent flow,
 * filtering, the PhoneNumber value object, setting definitions and the database names.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.WhatsApp.Args;
using EvviRel.WhatsApp.Settings;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Settings;
using Xunit;

namespace EvviRel.WhatsApp.Tests;

public class MessageTests
{
    /// <summary>
    /// With these three settings, both +306912345678 and 6912345678 become the local number
    /// 6912345678 with code +30; a test that leaves them out gets numbers kept exactly as given.
    /// </summary>
    private static readonly string[] GreekSettings =
    {
        @"--Settings:WhatsApp.CountryCode=^\+30",
        @"--Settings:WhatsApp.LocalPhoneNumberRegex=^69\d{8}$",
        "--Settings:WhatsApp.DefaultLocalNumbersCountryCode=+30"
    };

    // Starts the module as a host does, with the arguments as command-line configuration.
    private static async Task<IAbpApplicationWithInternalServiceProvider> StartAsync(params string[] args)
    {
        // An argument such as --Settings:WhatsApp.CountryCode=X becomes the configuration key
        // Settings:WhatsApp.CountryCode.
        var application = await AbpApplicationFactory.CreateAsync<WhatsAppDomainModule>(
            options => options.Configuration.CommandLineArgs = args);
        await application.InitializeAsync();
        return application;
    }

    private static MessageManager Manager(IAbpApplicationWithInternalServiceProvider application)
        => application.ServiceProvider.GetRequiredService<MessageManager>();

    /// <summary>
    /// A tuple lets one Assert.Equal check all three parts of a number at once.
    /// </summary>
    private static (string, string?, bool) Parts(PhoneNumber number) => (number.Number, number.CountryCode, number.IsLocal);

    private static IRepository<Message, Guid> Repository(IAbpApplicationWithInternalServiceProvider application)
        => application.ServiceProvider.GetRequiredService<IRepository<Message, Guid>>();

    [Fact]
    public async Task Module_loads_and_resolves_its_services()
    {
        using var application = await StartAsync();

        Assert.NotNull(Manager(application));
        Assert.NotNull(Repository(application));
    }

    [Fact]
    public async Task CreateMessageAsync_normalizes_the_number_from_settings()
    {
        using (var unset = await StartAsync())
        {
            // With no settings the number is kept whole, with no country code and not local.
            var raw = await Manager(unset).CreateMessageAsync("+306912345678", "hi");
            Assert.Equal(("+306912345678", null, false), Parts(raw.PhoneNumber));
        }

        using var application = await StartAsync(GreekSettings);
        var manager = Manager(application);
        foreach (var number in new[] { "+306912345678", "6912345678" })
            Assert.Equal(("6912345678", "+30", true), Parts((await manager.CreateMessageAsync(number, "hi")).PhoneNumber));

        // +49 does not match the ^\+30 pattern, so a foreign number stays raw even with the
        // settings on.
        var foreign = await manager.CreateMessageAsync("+4915112345678", "hi");
        Assert.Equal(("+4915112345678", null, false), Parts(foreign.PhoneNumber));
        // ThrowsAnyAsync also accepts subclasses of ArgumentException, so an empty number or empty
        // text may throw any of them.
        await Assert.ThrowsAnyAsync<ArgumentException>(() => manager.CreateMessageAsync("", "hi"));
        await Assert.ThrowsAnyAsync<ArgumentException>(() => manager.CreateMessageAsync("6912345678", ""));
    }

    [Fact]
    public async Task ChangeMessageStatus_moves_forward_only_and_records_events()
    {
        using var application = await StartAsync(GreekSettings);
        var manager = Manager(application);
        var message = await manager.CreateMessageAsync("6912345678", "hi");

        // A repeated INPROGRESS is accepted and raises a second event, while the step back to
        // PENDING is ignored without an event; ProcessedAt stays null until SENT.
        manager.ChangeMessageStatus(message, MessageStatusEnum.INPROGRESS);
        manager.ChangeMessageStatus(message, MessageStatusEnum.INPROGRESS);
        Assert.Null(message.ProcessedAt);
        manager.ChangeMessageStatus(message, MessageStatusEnum.PENDING);
        Assert.Equal(MessageStatusEnum.INPROGRESS, message.MessageStatus);
        manager.ChangeMessageStatus(message, MessageStatusEnum.SENT);

        Assert.NotNull(message.ProcessedAt);
        // Records compare by value, so the expected events match field by field; MessageCreated
        // carries the number with its country code joined in front.
        Assert.Equal(new object[]
        {
            new MessageCreated(message.Id, "+306912345678", "hi"),
            new MessageStatusUpdated(message.Id, MessageStatusEnum.INPROGRESS),
            new MessageStatusUpdated(message.Id, MessageStatusEnum.INPROGRESS),
            new MessageStatusUpdated(message.Id, MessageStatusEnum.SENT)
        }, message.GetLocalEvents());
    }

    [Fact]
    public async Task Pending_messages_are_marked_in_progress_then_sent_with_the_vendor_reply()
    {
        using var application = await StartAsync();
        var manager = Manager(application);
        var repository = Repository(application);
        Assert.Empty(await manager.GetPendingMessagesAsync());
        // CreateMessageAsync does not store the message: if it did, each message would be stored
        // twice and the Single call below would throw.
        var first = await repository.InsertAsync(await manager.CreateMessageAsync("6911111111", "one"));
        await repository.InsertAsync(await manager.CreateMessageAsync("6922222222", "two"));

        // Moving the first message out of PENDING leaves only "two" pending.
        await manager.MarkAsInprogressAsync((await manager.GetPendingMessagesAsync()).Single(m => m.Id == first.Id));
        Assert.Equal("two", (await manager.GetPendingMessagesAsync()).Single().MessageContent);

        await manager.MarkAsSendAsync(first.Id, MessageStatusEnum.SENT, "accepted");
        // SENT to FAILED is forward in the enum order, so it is applied; with no reply given, the
        // earlier VendorReply "accepted" stays.
        await manager.MarkAsSendAsync(first.Id, MessageStatusEnum.FAILED);
        var stored = await repository.FirstAsync(m => m.Id == first.Id);
        Assert.Equal(MessageStatusEnum.FAILED, stored.MessageStatus);
        Assert.Equal("accepted", stored.ExtraProperties["VendorReply"]);
        // An id that no stored message has gives InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(
            () => manager.MarkAsSendAsync(Guid.NewGuid(), MessageStatusEnum.SENT));
    }

    [Fact]
    public async Task CreateFilteredQueryAsync_filters_by_status_dates_and_number()
    {
        using var application = await StartAsync();
        var manager = Manager(application);
        var repository = Repository(application);
        var sent = await repository.InsertAsync(await manager.CreateMessageAsync("6911111111", "one"));
        await repository.InsertAsync(await manager.CreateMessageAsync("2100000000", "two"));
        // Only "one" gets a ProcessedAt; "two" stays pending without one.
        await manager.MarkAsSendAsync(sent.Id, MessageStatusEnum.SENT);
        // Dates come from the entity's own timestamps, so the test passes on any day.
        var processed = DateOnly.FromDateTime(sent.ProcessedAt!.Value);
        var created = DateOnly.FromDateTime(sent.CreationTime);

        async Task<string[]> Contents(GetMessagesListArgs args)
            => (await manager.CreateFilteredQueryAsync(args)).Select(m => m.MessageContent).OrderBy(c => c).ToArray();

        Assert.Equal(new[] { "one" }, await Contents(new() { Status = MessageStatusEnum.SENT }));
        Assert.Equal(new[] { "one" }, await Contents(new() { ProcessingDateFrom = processed, ProcessingDateTo = processed }));
        // A day before the processing date excludes "one", and "two", having no ProcessedAt,
        // matches no processing-date bound.
        Assert.Empty(await Contents(new() { ProcessingDateTo = processed.AddDays(-1) }));
        // Both messages were created today, and the From and To bounds include that day.
        Assert.Equal(new[] { "one", "two" }, await Contents(new() { CreationDateFrom = created, CreationDateTo = created }));
        Assert.Empty(await Contents(new() { CreationDateFrom = created.AddDays(1) }));
        // No settings are on, so numbers are stored raw and "2100" matches only 2100000000.
        Assert.Equal(new[] { "two" }, await Contents(new() { PhoneNumber = "2100" }));
    }

    [Fact]
    public void PhoneNumber_compares_by_value_and_round_trips()
    {
        var local = PhoneNumber.Create("6912345678", "+30", true);
        // Equality ignores IsLocal, and a null code equals an empty one, but +30 against no code
        // differs.
        Assert.True(local.ValueEquals(PhoneNumber.Create("6912345678", "+30")));
        Assert.True(PhoneNumber.Create("6912345678").ValueEquals(PhoneNumber.Create("6912345678", "")));
        Assert.False(local.ValueEquals(PhoneNumber.Create("6912345678")));

        // Serialize writes code|number|IsLocal, and Deserialize restores all three, IsLocal
        // included.
        Assert.Equal("+30|6912345678|True", local.Serialize());
        var copy = PhoneNumber.Deserialize(local.Serialize());
        Assert.True(copy.ValueEquals(local) && copy.IsLocal);

        // Converting to string gives code plus number; converting from a string makes a raw,
        // non-local number with no code.
        string text = local;
        PhoneNumber raw = "+4915112345678";
        Assert.Equal(("+306912345678", "+306912345678"), (text, local.ToString()));
        Assert.Equal(("+4915112345678", null, false), Parts(raw));
    }

    [Fact]
    public async Task Every_setting_is_defined_and_read_from_configuration()
    {
        // Only WaApiBaseUrl is given, so every other setting must read null, showing that none has
        // a default.
        using var application = await StartAsync("--Settings:WhatsApp.WaApiBaseUrl=http://localhost");
        var settings = application.ServiceProvider.GetRequiredService<ISettingProvider>();

        // Every public constant but GroupName must be defined, since GetOrNullAsync throws for an
        // undefined name.
        foreach (var field in typeof(WhatsAppSettings).GetFields().Where(f => f.Name != nameof(WhatsAppSettings.GroupName)))
        {
            var name = (string)field.GetValue(null)!;
            Assert.Equal(name == WhatsAppSettings.WaApiBaseUrl ? "http://localhost" : null, await settings.GetOrNullAsync(name));
        }
    }

    [Fact]
    public void DbProperties_name_the_hosts_mapping()
    {
        // Table prefix, schema (null, so none is set) and connection string name, in that order.
        Assert.Equal(("WhatsApp", null, "WhatsApp"),
            (WhatsAppDbProperties.DbTablePrefix, WhatsAppDbProperties.DbSchema, WhatsAppDbProperties.ConnectionStringName));
    }
}
