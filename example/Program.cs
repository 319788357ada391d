// A short host: loads WhatsAppDomainModule, stores the messages read from standard input, marks
// them sent and prints the filtered list. Settings and the filter come from the command line.
using EvviRel.WhatsApp;
using EvviRel.WhatsApp.Args;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;

using var application = await AbpApplicationFactory.CreateAsync<WhatsAppDomainModule>(
    options => options.Configuration.CommandLineArgs = args);
await application.InitializeAsync();
var manager = application.ServiceProvider.GetRequiredService<MessageManager>();
var repository = application.ServiceProvider.GetRequiredService<IRepository<Message, Guid>>();

// One message a line: the phone number, a tab, then the text.
string? line;
while ((line = Console.ReadLine()) != null)
{
    var fields = line.Split('\t', 2);
    try
    {
        await repository.InsertAsync(await manager.CreateMessageAsync(fields[0], fields.Length > 1 ? fields[1] : ""));
    }
    catch (ArgumentException exception)
    {
        Console.Error.WriteLine($"Skipped \"{line}\": {exception.Message}");
    }
}

// Stands in for the sender: no vendor API is called, so the reply is made up here.
foreach (var message in await manager.GetPendingMessagesAsync())
{
    await manager.MarkAsInprogressAsync(message);
    await manager.MarkAsSendAsync(message.Id, MessageStatusEnum.SENT, "no vendor API called");
}

var filter = application.ServiceProvider.GetRequiredService<IConfiguration>()
    .GetSection("Filter").Get<GetMessagesListArgs>() ?? new GetMessagesListArgs();
foreach (var message in await manager.CreateFilteredQueryAsync(filter))
{
    Console.WriteLine($"{message.PhoneNumber.Serialize()}\t{message.MessageStatus}\t{message.ProcessedAt:u}\t" +
                      $"{message.ExtraProperties.GetValueOrDefault("VendorReply")}\t{message.MessageContent}");
}
