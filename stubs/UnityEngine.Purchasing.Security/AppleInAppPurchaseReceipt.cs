// Stand-in for Unity IAP's AppleInAppPurchaseReceipt (namespace UnityEngine.Purchasing.Security): one purchase of
// a receipt. A date that is not set is default(DateTime) (year 1), as in Unity IAP.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class AppleInAppPurchaseReceipt
	{
		public string productID;
		public string transactionID;
		public DateTime subscriptionExpirationDate;
		public DateTime cancellationDate;
	}
}
