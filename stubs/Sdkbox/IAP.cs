// Stand-in for the Sdkbox IAP plugin's IAP component (namespace Sdkbox): a billing service that never takes money.
// - Like the plugin, it initializes itself on Start (onInitialized(true)) and then hands over the products of its
//   inspector configuration (onProductRequestSuccess); getProducts() hands them over again.
// - purchase(name) answers after a second, as a store would, and the answer is "not paid": onFailure.
//   Nothing in the game or in its configuration can change that. Only a test may, by setting the static
//   testPaymentApproval hook: when it returns true for the product, the purchase succeeds (onSuccess) with a
//   receipt for it (a subscription product's receipt expires subscriptionDays later).
// - restore() completes after a second with nothing restored: onRestoreComplete(true, ...), no onRestored.
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Sdkbox
{
	public class IAP : MonoBehaviour
	{
		[Serializable]
		public class ProductDescription
		{
			public string name;
			public string id;
			public bool consumable;
			public string price;
			public float priceValue;
			public string currencyCode;
			// 0 for a product that is not a subscription.
			public int subscriptionDays;
		}

		[Serializable]
		public class Callbacks
		{
			public UnityEvent<bool> onInitialized = new UnityEvent<bool>();
			public UnityEvent<Product[]> onProductRequestSuccess = new UnityEvent<Product[]>();
			public UnityEvent<string> onProductRequestFailure = new UnityEvent<string>();
			public UnityEvent<Product> onSuccess = new UnityEvent<Product>();
			public UnityEvent<Product, string> onFailure = new UnityEvent<Product, string>();
			public UnityEvent<Product> onCanceled = new UnityEvent<Product>();
			public UnityEvent<Product> onRestored = new UnityEvent<Product>();
			public UnityEvent<bool, string> onRestoreComplete = new UnityEvent<bool, string>();
		}

		const float STORE_ANSWER_DELAY = 1f;

		/// <summary>
		/// Test hook, for tests only (nothing in the game or the Player sets it): given a product name,
		/// true lets that purchase be paid. While it is null every purchase fails.
		/// </summary>
		public static Func<string, bool> testPaymentApproval;

		public Callbacks callbacks = new Callbacks();

		[SerializeField]
		private ProductDescription[] _products = new ProductDescription[0];

		void Start()
		{
			callbacks.onInitialized.Invoke(true);
			getProducts();
		}

		public void getProducts()
		{
			var products = new Product[_products.Length];

			for (int i = 0; i < _products.Length; i++)
			{
				products[i] = ToProduct(_products[i]);
			}

			callbacks.onProductRequestSuccess.Invoke(products);
		}

		public void purchase(string name)
		{
			StartCoroutine(AnswerPurchase(name));
		}

		public void restore()
		{
			StartCoroutine(AnswerRestore());
		}

		IEnumerator AnswerPurchase(string name)
		{
			yield return new WaitForSecondsRealtime(STORE_ANSWER_DELAY);

			ProductDescription description = Array.Find(_products, p => p.name == name);

			if (description == null)
			{
				callbacks.onFailure.Invoke(new Product { name = name }, string.Format("Unknown product '{0}'.", name));
				yield break;
			}

			Product product = ToProduct(description);

			if (testPaymentApproval != null && testPaymentApproval(name))
			{
				string transactionId = Guid.NewGuid().ToString("N");
				DateTime expiration = description.subscriptionDays > 0
					? DateTime.UtcNow.AddDays(description.subscriptionDays)
					: default(DateTime);

				// One receipt line: productID|transactionID|expiration ticks|cancellation ticks (see AppleReceiptParser).
				string receipt = string.Format("{0}|{1}|{2}|{3}", product.id, transactionId, expiration.Ticks, 0L);

				product.receipt = receipt;
				product.receiptCipheredPayload = Convert.ToBase64String(Encoding.UTF8.GetBytes(receipt));

				Debug.LogFormat("[Sdkbox IAP stand-in] '{0}' paid (test approval).", name);
				callbacks.onSuccess.Invoke(product);
			}
			else
			{
				Debug.LogFormat("[Sdkbox IAP stand-in] '{0}' not paid.", name);
				// Worded as a cancel: on Android the IapManager answers any other failure of a non-consumable
				// by looking for it among the restored purchases first.
				callbacks.onFailure.Invoke(product, "Cancelled: the billing stand-in takes no payment.");
			}
		}

		IEnumerator AnswerRestore()
		{
			yield return new WaitForSecondsRealtime(STORE_ANSWER_DELAY);

			Debug.Log("[Sdkbox IAP stand-in] Restore: nothing to restore.");
			callbacks.onRestoreComplete.Invoke(true, "No purchase to restore.");
		}

		static Product ToProduct(ProductDescription description)
		{
			return new Product
			{
				name = description.name,
				id = description.id,
				type = description.consumable ? Product.Type.CONSUMABLE : Product.Type.NON_CONSUMABLE,
				price = description.price,
				priceValue = description.priceValue,
				currencyCode = description.currencyCode
			};
		}
	}
}
