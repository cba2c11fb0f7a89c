// Stand-in for Unity IAP's AppleReceipt (namespace UnityEngine.Purchasing.Security): the purchases of a receipt.
namespace UnityEngine.Purchasing.Security
{
	public class AppleReceipt
	{
		public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts;
	}
}
