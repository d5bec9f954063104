/*
 * Singleton dialog for buying a wheel product. ShowWheelDialog fills in the icon, name and cost,
 * and shows Quit and Buy. OnBuyClicked sends the product's Key to the player's in-app manager and
 * starts a coroutine that shows "Processing" until the purchase callback stops it. The callback
 * then calls ShowResultDialog, which swaps to the Confirm button. ConfirmButton runs the callback
 * given to ShowWheelDialog, then closes the dialog, which clears the product and the callback.
 */
using System;
using System.Collections;
using Crusher.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyDialog : MonoBehaviour
{
    public static BuyDialog Instance;

    [SerializeField]
    private GameObject _View;
      
    [SerializeField]
    private Button _Quit;

    [SerializeField]
    private Button _Buy;

    [SerializeField]
    private Button _Confirm;

    [SerializeField]
    private Image _ProductIcon;

    [SerializeField]
    private TextMeshProUGUI _ProductCost;

    [SerializeField]
    private TextMeshProUGUI _ProductName;

    [SerializeField]
    private TextMeshProUGUI _Description;

    private readonly string _SuccessDescription = "Item succesfully bought.";
    private readonly string _FailDescription = "Something went wrong, item was not bought.";
    private readonly string _ConfirmationDescription = "Please confirm purchase.";
    private readonly string _CostLabel = "Cost: ";

    private WheelObject _CurentProduct;

    private Coroutine _PurchaseProcessing;

    private Action _Callback;

    private void Awake()
    {
        // The object hides itself straight away, so ShowWheelDialog has to reactivate it before
        // anything is visible.
        Instance = this;
        gameObject.SetActive(false);
    }

    public void ShowWheelDialog(WheelObject wheelProduct, Action callback = null)
    {
        gameObject.SetActive(true);
        _ProductIcon.sprite = wheelProduct.icon;
        _ProductName.text = wheelProduct.name;
        _ProductCost.text = _CostLabel + wheelProduct.Cost;
        _Description.text = _ConfirmationDescription;

        _Quit.gameObject.SetActive(true);
        _Buy.gameObject.SetActive(true);
        _Confirm.gameObject.SetActive(false);
        _ProductCost.gameObject.SetActive(true);
        // OnBuyClicked reads this product's Key, so ShowWheelDialog must run before a purchase is
        // started.
        _CurentProduct = wheelProduct;

        _Callback = callback;
    }

    public void CloseDialog()
    {
        _CurentProduct = null;
        _Callback = null;
        gameObject.SetActive(false);
    }

    public void ShowResultDialog(bool result)
    {
        _Quit.gameObject.SetActive(false);
        _Buy.gameObject.SetActive(false);
        // Quit and Buy are hidden and only Confirm is shown, so the user has to go through
        // ConfirmButton to leave the result screen.
        _Confirm.gameObject.SetActive(true);

        if (result)
        {
            _Description.text = _SuccessDescription;
        }
        else
        {
            _Description.text = _FailDescription;
        }
        
    }

    public void ConfirmButton()
    {
        // The stored callback runs on confirm whether the purchase succeeded or failed.
        _Callback?.Invoke();
        CloseDialog();
    }

    public void OnBuyClicked()
    {
        string wheelItemProductKey = _CurentProduct.Key;
        
        // The result handler stops the waiting coroutine before showing the outcome. The last
        // argument passes whether this is a debug build.
        Player.Instance.InAppManager.RequestPurchase(wheelItemProductKey, (result) =>
        {
            StopCoroutine(_PurchaseProcessing);
            ShowResultDialog(result);
        }, Debug.isDebugBuild);
        
        _PurchaseProcessing = StartCoroutine(WaitForPurchase());
    }

    private IEnumerator WaitForPurchase()
    {
        _Buy.gameObject.SetActive(false);
        _Quit.gameObject.SetActive(false);
        _ProductCost.gameObject.SetActive(false);
        _Description.text = "Processing";
        // The loop does nothing but yield every frame. It keeps the "Processing" state until the
        // purchase callback stops it.
        while (true)
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
