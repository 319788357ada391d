namespace EvviRel.WhatsApp;

/// <summary>
/// Message.ChangeMessageStatus only moves forward in this numeric order.
/// </summary>
public enum MessageStatusEnum
{
    PENDING,
    INPROGRESS,
    SENT,
    FAILED
}
