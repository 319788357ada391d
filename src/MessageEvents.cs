using System;

namespace EvviRel.WhatsApp;

/// <summary>
/// The local events that Message raises.
/// </summary>
public record MessageCreated(Guid MessageId, string PhoneNumber, string MessageContent);

public record MessageStatusUpdated(Guid MessageId, MessageStatusEnum MessageStatus);
