// Stand-in for Unity IAP's receipt validation (namespace UnityEngine.Purchasing.Security): AppleReceiptParser
// reads a receipt into its in-app purchase receipts. The receipts here are those of the Sdkbox IAP stand-in:
// UTF-8 text, one purchase a line, "productID|transactionID|expiration ticks|cancellation ticks" (ticks of a UTC
// DateTime; 0 for none: a product that is not a subscription has no expiration date, as Apple's receipts).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Purchasing.Security
{
	public class AppleReceiptParser
	{
		public AppleReceipt Parse(byte[] receiptData)
		{
			var purchases = new List<AppleInAppPurchaseReceipt>();

			foreach (string line in Encoding.UTF8.GetString(receiptData).Split('\n'))
			{
				string[] fields = line.Split('|');

				// A line with fewer than four fields, such as the empty line after a final
				// newline, is skipped; Unity's parser throws on data it cannot read.
				if (fields.Length < 4)
				{
					continue;
				}

				purchases.Add(new AppleInAppPurchaseReceipt
				{
					productID = fields[0],
					transactionID = fields[1],
					subscriptionExpirationDate = new DateTime(long.Parse(fields[2]), DateTimeKind.Utc),
					cancellationDate = new DateTime(long.Parse(fields[3]), DateTimeKind.Utc)
				});
			}

			return new AppleReceipt { inAppPurchaseReceipts = purchases.ToArray() };
		}
	}
}
