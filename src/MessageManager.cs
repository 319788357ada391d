/*
 * Domain service that turns raw phone strings into Message aggregates and manages their lifecycle.
 * CreateMessageAsync reads two regex settings to decide whether a number is local, builds the
 * matching PhoneNumber and returns an unsaved Message. A worker-style flow reads untracked pending
 * messages, saves each one immediately as INPROGRESS, then records the final status with
 * MarkAsSendAsync. Every status change is routed through Message.ChangeMessageStatus.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvviRel.WhatsApp.Args;
using EvviRel.WhatsApp.Settings;
using Volo.Abp.Data;
using Volo.Abp.Guids;
using Volo.Abp.Settings;

namespace EvviRel.WhatsApp;

public class MessageManager : DomainService
{
    private ISettingProvider SettingProvider { get; }
    private IRepository<Message, Guid> MessageRepository { get; }

    public MessageManager(
        ISettingProvider settingProvider,
        IRepository<Message, Guid> messageRepository)
    {
        SettingProvider = settingProvider;
        MessageRepository = messageRepository;
    }

    public async Task<Message> CreateMessageAsync(string phoneNumber, string message)
    {
        Check.NotNullOrWhiteSpace(phoneNumber, nameof(phoneNumber));
        Check.NotNullOrWhiteSpace(message, nameof(message));

        var countryCodeRegex = await SettingProvider.GetOrNullAsync(WhatsAppSettings.CountryCodeRegex);
        var phoneNumberRegex = await SettingProvider.GetOrNullAsync(WhatsAppSettings.LocalPhoneNumberRegex);

        // If either pattern is unset, the raw string converts implicitly to a PhoneNumber with no
        // country code and IsLocal false.
        if (countryCodeRegex is null || phoneNumberRegex is null)
            return Message.Create(GuidGenerator.Create(), message, phoneNumber);

        // A number counts as local when it matches the country-code pattern or already matches the
        // local pattern.
        var isLocalPhoneNumber = StartsWithCountryCode(phoneNumber, countryCodeRegex) ||
                                 IsValidLocalPhoneNumber(phoneNumber, phoneNumberRegex);

        // Every match of the country-code pattern is stripped, and the remainder must still fit
        // the local pattern. For example, with country pattern ^\+44 and local pattern ^7\d{9}$,
        // "+447123456789" becomes "7123456789" and is stored with the
        // DefaultLocalNumbersCountryCode setting and IsLocal true. Otherwise the whole input
        // becomes the number, with no country code.
        return isLocalPhoneNumber && IsValidLocalPhoneNumber(RemoveCountryCode(phoneNumber, countryCodeRegex), phoneNumberRegex)
            ? Message.Create(GuidGenerator.Create(), message,
                PhoneNumber.Create(RemoveCountryCode(phoneNumber, countryCodeRegex),
                    await SettingProvider.GetOrNullAsync(WhatsAppSettings.DefaultLocalNumbersCountryCode)!, true))
            : Message.Create(GuidGenerator.Create(), message, PhoneNumber.Create(phoneNumber));
    }

    /// <summary>
    /// Each filter applies only when its argument is set. Date bounds are inclusive and widen a
    /// date to the start or end of that day. The phone filter is a substring match against country
    /// code plus number.
    /// </summary>
    public async Task<IQueryable<Message>> CreateFilteredQueryAsync(GetMessagesListArgs input)
    {
        return (await MessageRepository.GetQueryableAsync())
            .WhereIf(input.Status.HasValue, message => message.MessageStatus == input.Status)
            .WhereIf(input.ProcessingDateFrom.HasValue,
                message => message.ProcessedAt >= input.ProcessingDateFrom.Value.ToDateTime(TimeOnly.MinValue))
            .WhereIf(input.ProcessingDateTo.HasValue,
                message => message.ProcessedAt <= input.ProcessingDateTo.Value.ToDateTime(TimeOnly.MaxValue))
            .WhereIf(input.CreationDateFrom.HasValue,
                message => message.CreationTime >= input.CreationDateFrom.Value.ToDateTime(TimeOnly.MinValue))
            .WhereIf(input.CreationDateTo.HasValue,
                message => message.CreationTime <= input.CreationDateTo.Value.ToDateTime(TimeOnly.MaxValue))
            .WhereIf(!string.IsNullOrWhiteSpace(input.PhoneNumber),
                message => message.PhoneNumber.ToString().Contains(input.PhoneNumber!));
    }

    public async Task<List<Message>> GetPendingMessagesAsync()
    {
        // The returned entities are not change-tracked, so any change to them needs an explicit
        // UpdateAsync, as MarkAsInprogressAsync does.
        using (MessageRepository.DisableTracking())
        {
            // Pending means unprocessed and still PENDING. The cheap existence check returns an
            // empty list before fetching rows.
            if (!await MessageRepository.AnyAsync(x =>
                    x.ProcessedAt == null &&
                    x.MessageStatus == MessageStatusEnum.PENDING))
                return Enumerable.Empty<Message>().ToList();

            return await MessageRepository.GetListAsync(x =>
                x.ProcessedAt == null &&
                x.MessageStatus == MessageStatusEnum.PENDING);
        }
    }

    public async Task MarkAsSendAsync(Guid messageId, MessageStatusEnum messageStatus, object? vendorReply = null)
    {
        // FirstAsync throws when no message has this id.
        var entity = await MessageRepository.FirstAsync(x => x.Id == messageId);

        // The reply is kept as an extra property named "VendorReply" rather than a column. A null
        // reply leaves any earlier value untouched.
        if (vendorReply is not null)
            entity.SetProperty("VendorReply", vendorReply);

        // No update call is made here, so persistence depends on the surrounding unit of work
        // saving the loaded entity.
        ChangeMessageStatus(entity, messageStatus);
    }

    public async Task MarkAsInprogressAsync(Message message)
    {
        message.ChangeMessageStatus(MessageStatusEnum.INPROGRESS);
        // autoSave is true, so the INPROGRESS status is written at once, even for an untracked
        // entity from GetPendingMessagesAsync.
        await MessageRepository.UpdateAsync(message, true);
    }

    public Message ChangeMessageStatus(Message message, MessageStatusEnum messageStatus) =>
        message.ChangeMessageStatus(messageStatus);

    private bool IsValidLocalPhoneNumber(string phoneNumber, string regEx)
        => Regex.IsMatch(phoneNumber, regEx);

    private string RemoveCountryCode(string phoneNumber, string regEx)
        => Regex.Replace(phoneNumber, regEx, string.Empty);

    private bool StartsWithCountryCode(string phoneNumber, string regEx)
        => Regex.IsMatch(phoneNumber, regEx);

    private string ExtractCountryCode(string phoneNumber, string regEx)
    {
        // Wrapping the pattern in parentheses makes group 1 the whole match. The result is empty
        // when nothing matched.
        var match = Regex.Match(phoneNumber, regEx.EnsureStartsWith('(').EnsureEndsWith(')'));

        return match.Groups.Count > 1 ? match.Groups[1].Value : string.Empty;
    }
}
