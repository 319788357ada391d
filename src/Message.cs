/*
 * Persists one outgoing WhatsApp message per tenant as an audited aggregate, with its content,
 * recipient phone number, a status and the time it was processed. Construction raises a
 * MessageCreated local event, and every accepted status change raises MessageStatusUpdated. Status
 * can only advance through ChangeMessageStatus, which is internal, so outside code changes it
 * through MessageManager.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities.Auditing;
using System;

namespace EvviRel.WhatsApp;

public class Message : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string MessageContent { get; internal set; } = null!;
    public MessageStatusEnum MessageStatus { get; internal set; } = MessageStatusEnum.PENDING;
    public PhoneNumber PhoneNumber { get; internal set; } = null!;
    public DateTime? ProcessedAt { get; internal set; }

    internal Message()
    {
    }

    internal Message(Guid id, string messageContent, PhoneNumber phoneNumber) : base(id)
    {
        MessageContent = messageContent;
        PhoneNumber = phoneNumber;
        MessageStatus = MessageStatusEnum.PENDING;
        // The event carries the phone number as country code followed by the number, with no
        // separator.
        AddLocalEvent(new MessageCreated(Id, this.PhoneNumber.ToString(), MessageContent));
    }

    public static Message Create(Guid id, string messageContent, PhoneNumber phoneNumber)
        => new(id, messageContent, phoneNumber);

    internal Message ChangeMessageStatus(MessageStatusEnum messageStatus)
    {
        // This relies on the enum's numeric order, so a lower status is silently ignored and
        // raises no event. An equal status is not blocked, so it raises the event again.
        if (MessageStatus > messageStatus) return this;
        // SENT and FAILED are the terminal outcomes and stamp the processing time in UTC.
        if (messageStatus is MessageStatusEnum.SENT or MessageStatusEnum.FAILED)
            ProcessedAt = DateTime.UtcNow;

        MessageStatus = messageStatus;
        AddLocalEvent(new MessageStatusUpdated(Id, messageStatus));

        return this;
    }
}
