namespace TORDATRA.TelbetorStarterKit.Tracking
{
	/// <summary>
	/// A purchase as the tracking reports it.
	/// </summary>
	public struct TransactionData
	{
		public string productId;
		public string currencyCode;
		public int quantity;
		public float unitPrice;
		public string receipt;
		public string signature;
		public string transactionId;
	}
}
