// The reasons LReportPopup offers (shown as the terms REASON_<name>, sent by name).
public enum ReportReason
{
    CHEAT,
    INSULT,
    SPAM,
    OTHER
}
