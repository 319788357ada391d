using System;

namespace EvviRel.WhatsApp.Args;

public class GetMessagesListArgs
{
    public MessageStatusEnum? Status { get; set; }
    /// <summary>
    /// Bounds include their own day, so From equal to To selects one day.
    /// </summary>
    public DateOnly? ProcessingDateFrom { get; set; }
    public DateOnly? ProcessingDateTo { get; set; }
    public DateOnly? CreationDateFrom { get; set; }
    public DateOnly? CreationDateTo { get; set; }
    public string? PhoneNumber { get; set; }
}
