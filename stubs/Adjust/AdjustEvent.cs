// Stand-in for the Adjust SDK (com.adjust.sdk.AdjustEvent): an event token with an optional
// revenue and currency, kept as given and readable by tests.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public string eventToken { get; private set; }
        /// <summary>Null until setRevenue is called.</summary>
        public double? revenue { get; private set; }
        public string currency { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }
}
