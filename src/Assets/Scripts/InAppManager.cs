/*
 * Sells in-game currency packs and an ad removal through Unity IAP, and shows their localized
 * prices on a panel. The store controller and extension provider are static, so Start initializes
 * the store only once and later panel instances reuse the connection. OnInitialized caches each
 * product's price string in StaticParams, keyed by store-specific id, and writes the prices into
 * the panel texts; later panels fill their texts from that cache in Awake. BuyProductID starts a
 * purchase, and the store answers through ProcessPurchase, which validates the receipt and then
 * credits money or turns off ads through the Repository. The Animator integer plays the panel's
 * close animation, and ClosePanel then destroys the panel.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts
{
	public class InAppManager : MonoBehaviour, IStoreListener
	{
		/// <summary>
		/// Static, so the store connection made by one panel instance is reused by later ones; a
		/// non-null value makes Start skip initialization.
		/// </summary>
		private static IStoreController m_StoreController;
		private static IExtensionProvider m_StoreExtensionProvider;
		private Animator _animator;
		/// <summary>
		/// Panel price labels keyed by Google Play store-specific id, which matches the keys
		/// OnInitialized writes into StaticParams.MomeyTexts.
		/// </summary>
		private Dictionary<string, Text> _texts;

		/// <summary>
		/// Animator integer parameter: Awake sets it to 0 and CloseInAppPanel sets it to 1.
		/// </summary>
		private string UiState = "CommonUpgradePanelAnimState";

		public Text TextMoney15000;

		/// <summary>
		/// General product id that ProcessPurchase checks; the AppStore and GooglePlay constants
		/// below are the per-store ids bound to it in InitializePurchasing, and the same triple
		/// pattern repeats for each product.
		/// </summary>
		public const string pMoney15000 = "money_15000";
		public const string pMoney15000AppStore = "app_money_15000";
		public const string pMoney15000GooglePlay = "gp_money_15000";

		public Text TextMoney50000;
		public const string pMoney50000 = "money_50000";
		public const string pMoney50000AppStore = "app_money_50000";
		public const string pMoney50000GooglePlay = "gp_money_50000";

		public Text TextMoney180000;
		public const string pMoney180000 = "money_180000";
		public const string pMoney180000AppStore = "app_money_180000";
		public const string pMoney180000GooglePlay = "gp_money_180000";

		public Text TextMoney900000;
		public const string pMoney900000 = "money_900000";
		public const string pMoney900000AppStore = "app_money_900000";
		public const string pMoney900000GooglePlay = "gp_money_900000";

		public Text TextMoneyNoAds;
		public const string pNoAds = "no_ads";
		public const string pNoAdsAppStore = "app_no_ads";
		public const string pNoAdsGooglePlay = "gp_no_ads";

		void Awake()
		{
			_animator = GetComponent<Animator>();
			_animator.SetInteger(UiState, 0);

			_texts = new Dictionary<string, Text>();
			_texts.Add(pMoney15000GooglePlay, TextMoney15000);
			_texts.Add(pMoney50000GooglePlay, TextMoney50000);
			_texts.Add(pMoney180000GooglePlay, TextMoney180000);
			_texts.Add(pMoney900000GooglePlay, TextMoney900000);
			_texts.Add(pNoAdsGooglePlay, TextMoneyNoAds);
			
			// Prices are only known after an earlier OnInitialized; on the first panel they are
			// filled when initialization completes instead.
			if (StaticParams.IsInAppInit)
			{
				FillMoneyTexts();
			}
		}

		private void FillMoneyTexts()
		{
			// Indexing _texts throws KeyNotFoundException for a cached id with no label, so every
			// product's store-specific id must be one of the five keys added in Awake.
			foreach (var momeyText in StaticParams.MomeyTexts)
			{
				_texts[momeyText.Key].text = momeyText.Value;
			}
		}

		void Start()
		{
			// If we haven't set up the Unity Purchasing reference
			if (m_StoreController == null)
			{
				// Begin to configure our connection to Purchasing
				InitializePurchasing();
			}
		}

		public void InitializePurchasing()
		{
			// If we have already connected to Purchasing ...
			if (IsInitialized())
			{
				// ... we are done here.
				return;
			}

			// Create a builder, first passing in a suite of Unity provided stores.
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// Add a product to sell / restore by way of its identifier, associating the general identifier
			// with its store-specific identifiers.
			builder.AddProduct(pMoney15000, ProductType.Consumable, new IDs
			{
				{pMoney15000AppStore, AppleAppStore.Name},
				{pMoney15000GooglePlay, GooglePlay.Name},
			});

			builder.AddProduct(pMoney50000, ProductType.Consumable, new IDs
			{
				{pMoney50000AppStore, AppleAppStore.Name},
				{pMoney50000GooglePlay, GooglePlay.Name},
			});

			builder.AddProduct(pMoney180000, ProductType.Consumable, new IDs
			{
				{pMoney180000AppStore, AppleAppStore.Name},
				{pMoney180000GooglePlay, GooglePlay.Name},
			});

			builder.AddProduct(pMoney900000, ProductType.Consumable, new IDs
			{
				{pMoney900000AppStore, AppleAppStore.Name},
				{pMoney900000GooglePlay, GooglePlay.Name},
			});

			// No-ads is non-consumable, so the store keeps its ownership and it can be restored,
			// unlike the money packs.
			builder.AddProduct(pNoAds, ProductType.NonConsumable, new IDs
			{
				{pNoAdsAppStore, AppleAppStore.Name},
				{pNoAdsGooglePlay, GooglePlay.Name},
			});

			// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
			// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}


		private bool IsInitialized()
		{
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}


		public void BuyProductID(string productId)
		{
			try
			{
				if (IsInitialized())
				{
					// Nothing happens when the store is not ready or the product is missing or
					// unavailable; a started purchase reports back later through ProcessPurchase
					// or OnPurchaseFailed.
					var product = m_StoreController.products.WithID(productId);

					if (product != null && product.availableToPurchase)
					{
						m_StoreController.InitiatePurchase(product);
					}
					else
					{

					}
				}
				else
				{
				}
			}
			catch (Exception e)
			{
			}
		}

		public void RestorePurchases()
		{
			if (!IsInitialized())
			{
				return;
			}

			// Restore is requested only on Apple players; on other platforms the method does
			// nothing.
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RestoreTransactions((result) => { });
			}
			else
			{
			}
		}

		#region IStoreListener

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			// Rebuilt on each initialization, so a repeated call replaces the old price cache
			// instead of adding to it.
			StaticParams.MomeyTexts = new Dictionary<string, string>();
			foreach (var product in controller.products.all)
			{
				StaticParams.MomeyTexts.Add(product.definition.storeSpecificId, product.metadata.localizedPriceString);
			}
			FillMoneyTexts();
			// Set after the texts are filled, so later panels take the cached path in Awake.
			StaticParams.IsInAppInit = true;
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => { });
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			var validPurchase = true;
			// Receipts are checked against both stores' tangle data and the app's bundle
			// identifier.
			var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
				UnityEngine.Purchasing.Security.AppleTangle.Data(),
				Application.identifier);
			try
			{
				// Only the exception matters here; the returned receipts are not inspected, and an
				// invalid receipt throws IAPSecurityException, which skips the reward.
				var result = validator.Validate(args.purchasedProduct.receipt);
			}
			catch (UnityEngine.Purchasing.Security.IAPSecurityException)
			{
				validPurchase = false;
			}

			if (validPurchase)
			{
				// Credits are fixed per product: pMoney15000 adds 50000, pMoney50000 adds 200000,
				// pMoney180000 adds 1000000 and pMoney900000 adds 5000000.
				if (String.Equals(args.purchasedProduct.definition.id, pMoney15000, StringComparison.Ordinal))
				{
					IncreaseMoney(50000);
				}

				if (String.Equals(args.purchasedProduct.definition.id, pMoney50000, StringComparison.Ordinal))
				{
					IncreaseMoney(200000);
				}

				if (String.Equals(args.purchasedProduct.definition.id, pMoney180000, StringComparison.Ordinal))
				{
					IncreaseMoney(1000000);
				}

				// The following else binds to this check, so the no-ads branch runs only when the
				// id is not pMoney900000; the three checks above are independent ifs.
				if (String.Equals(args.purchasedProduct.definition.id, pMoney900000, StringComparison.Ordinal))
				{
					IncreaseMoney(5000000);
				}

				else
				if (String.Equals(args.purchasedProduct.definition.id, pNoAds, StringComparison.Ordinal))
				{
					Repository.Repository.TurnOffShowAds();
				}
			}

			// Complete is returned whether or not validation passed, so the store treats the
			// transaction as finished either way.
			return PurchaseProcessingResult.Complete;
		}

		private static void IncreaseMoney(int money)
		{
			Repository.Repository.SaveMoney(Repository.Repository.GetMoney() + money);
			// Requires an active object tagged Money that has a MoneyController;
			// FindGameObjectWithTag returns null otherwise, and this line then throws.
			GameObject.FindGameObjectWithTag("Money").GetComponent<MoneyController>().UpdateMoney();
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
		}

		#endregion

		public void CloseInAppPanel()
		{
			// Only changes the Animator state; the panel stays alive until ClosePanel runs.
			_animator.SetInteger(UiState, 1);
		}

		public void ClosePanel()
		{
			// Clears the menu's in-app flag before destroying the panel, so
			// MenuSwithcer.CanOpenInApp returns true again.
			MenuSwithcer.GetInstance().CloseInApp();
			Destroy(transform.gameObject);
		}
	}
}
