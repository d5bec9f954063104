/*
 * Wraps Unity IAP for premium wheels. The constructor registers each wheel's Key as a product and
 * starts initialization, and the store answers through the IStoreListener callbacks. Ownership is
 * kept in PlayerPrefs under each Key as 1 or -1. RequestPurchase stores the product and callback,
 * then runs a coroutine that waits for initialization before buying.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Purchasing;
using UnityEngine;

public class PurchesManager : IStoreListener
{
    private IStoreController _StoreController;
    private IExtensionProvider _StoreExtension;

    public IExtensionProvider ExtensionProvider { get { return _StoreExtension; } }

    private Action<bool> _PurchaseCallback;
    private string _ProductID;

    private List<WheelObject> _PremiumWheels;

    public PurchesManager(List<WheelObject> products)
    {
        ConfigurationBuilder buider = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        BindProductsToBuilder(buider, products);

        _PremiumWheels = products;

        UnityPurchasing.Initialize(this, buider);
    }

    /// <summary>
    /// Both references arrive together in OnInitialized, and until then no purchase can start.
    /// </summary>
    private bool _Initialized => _StoreController != null && _StoreExtension != null;

    private void BindProductsToBuilder(ConfigurationBuilder builder, List<WheelObject> products)
    {
        bool isCreditCardBuy;
        foreach (var p in products)
        {
            // A product missing either store key is registered under its Key alone; otherwise the
            // Key maps to its App Store and Google Play IDs.
            isCreditCardBuy = string.IsNullOrEmpty(p.GoogleplayKey) || string.IsNullOrEmpty(p.AppstoreKey);

            if (isCreditCardBuy)
            {
                builder.AddProduct(p.Key, p.ProductType);
            } else
            {
                builder.AddProduct(p.Key, p.ProductType, new IDs
                {
                    { p.AppstoreKey, AppleAppStore.Name},
                    { p.GoogleplayKey, GooglePlay.Name},
                });
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        Debug.Log("Init failed: " + reason);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extension)
    {
        _StoreController = controller;
        _StoreExtension = extension;

        // Ownership and price are refreshed only on Android and iOS; a price of 0.99 in USD gives
        // Cost "0.99USD".
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach (var v in _PremiumWheels)
            {
                Product temp = _StoreController.products.WithID(v.Key);
                PlayerPrefs.SetInt(v.Key, temp.hasReceipt ? 1 : -1);
                v.Cost = temp.metadata.localizedPrice.ToString() + temp.metadata.isoCurrencyCode.ToString();
            }
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("process Purchase " + args);
        // The flag is written for the product last passed to RequestPurchase rather than read from
        // args, so the debug path can pass null.
        PlayerPrefs.SetInt(_ProductID, 1);

        if (_PurchaseCallback != null)
        {
            _PurchaseCallback(true);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        if (_PurchaseCallback != null)
        {
            _PurchaseCallback(false);
        }
    }

    public void RequestPurchase(string productID, Action<bool> callback = null, bool debug = false)
    {
        // This class is not a MonoBehaviour, so its coroutines run on the Player instance; when
        // that instance is null, nothing starts but the product and callback are still stored.
        if (debug) Crusher.Core.Player.Instance?.StartCoroutine(DebugRoutine());
        else Crusher.Core.Player.Instance?.StartCoroutine(BuyCoroutine(productID));

        _ProductID = productID;
        _PurchaseCallback = callback;
    }

    private IEnumerator DebugRoutine()
    {
        yield return new WaitForSeconds(3);
        ProcessPurchase(null);
    }

    private IEnumerator BuyCoroutine(string productID)
    {
        // Waits up to five 2-second intervals for initialization; if it never arrives, no purchase
        // starts and the callback is not called.
        for(int i = 0; i < 5; i++)
        {
            if(!_Initialized)
            {
                yield return new WaitForSeconds(2);
            } else
            {
                break;
            }
        }

        if (_Initialized)
        {
            _StoreController.InitiatePurchase(productID);
        }
    }

}
