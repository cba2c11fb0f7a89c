// Stand-in for the Sdkbox IAP plugin's Product (namespace Sdkbox): a store product as the plugin hands it over,
// with the fields the game reads. The receipt fields are filled only for a purchase a test has let through
// (see IAP.testPaymentApproval): receiptCipheredPayload is then the base64 of the receipt that the
// UnityEngine.Purchasing.Security stand-in (AppleReceiptParser) reads.
namespace Sdkbox
{
	public struct Product
	{
		public enum Type
		{
			CONSUMABLE,
			NON_CONSUMABLE
		}

		// The name given in the plugin's configuration (the game buys products by this name).
		public string name;
		// The store's product id.
		public string id;
		public Type type;
		// Localized price, e.g. "$0.99".
		public string price;
		public float priceValue;
		public string currencyCode;
		public string receipt;
		public string receiptCipheredPayload;
	}
}
