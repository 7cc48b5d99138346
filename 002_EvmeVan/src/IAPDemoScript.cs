using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IAPDemoScript : MonoBehaviour
{
  #region Public-For-Inspector
  public Text       m_uiTextMsg;
  public InputField m_uiUserId;
  public Dropdown   m_uiDropDownList;
  #endregion

  #region Private
  private string[] _identifiers;
  private List<IAPProduct>  m_shopProducts;
  private string            m_msg;
  #endregion

  #region Start_Function
  void Start()
  {
    // initialization
    IAPAgent.CreateInstanceIfNeeded();

    // Identifiers for In-App Purchase
    _identifiers = new string[5];
    _identifiers[0] = "consumable.01";
    _identifiers[1] = "consumable.02";
    _identifiers[2] = "nonconsumable.01";
    _identifiers[3] = "nonconsumable.02";
    _identifiers[4] = "nonconsumable.03";

    // list to contain pruduct detail content
    m_shopProducts = new List<IAPProduct>();

    // Text Message from IAP Library
    m_msg = string.Empty;

    // Sends the input field's initial text as the user id before any init or purchase.
    OnSetId();
  }
  #endregion

  #region OnClicked_Event
  public void OnSetId()
  {
    // Assign User Id for IAP
    IAPAgent.Instance.setUserId(m_uiUserId.text);

    // Show the User Name on GUI Text
    m_uiTextMsg.text = "Set User Id: " + m_uiUserId.text;
  }

  public void OnEmptyId()
  {
    // clear the userId
    m_uiUserId.text = string.Empty;

    // set empty on IAP Library
    IAPAgent.Instance.clearUserId();

    m_uiTextMsg.text = "empty User Id";
  }

  public void OnInitClicked()
  {
    // Empty GUI Text
    m_uiTextMsg.text = string.Empty;

    // init
    IAPAgent.Instance.init(onInit);
  }

  public void OnQueryInventoryClicked()
  {
    // Empty GUI Text
    m_uiTextMsg.text = string.Empty;

    // Ask IAP Agent Library for Querying Store
    IAPAgent.Instance.requestIAPProduct(_identifiers, onQueryProductReturned);
  }

  public void OnBuyItemClicked()
  {
    // Find Index for selection of the DropDown List
    int index = m_shopProducts.FindIndex(ni => ni.m_name == m_uiDropDownList.options[m_uiDropDownList.value].text);

    // check Index Wrong
    if (index == -1)
    {
      // Wrong Selection
      m_uiTextMsg.text = "Wrong Selection is Clicked";
      return;
    }

    // Check the Purchase Id is Consumable or Non-Consumable
    if (m_shopProducts[index].m_id == _identifiers[0])
    {
      // Purchase is Consumalbe
      IAPAgent.Instance.purchaseComsumableItem(m_shopProducts[index].m_id, onConsumablePurchaseReturn);
    }
    else
    {
      // Purchase is Non-Consumalbe
      IAPAgent.Instance.purchaseNonConsumableItem(m_shopProducts[index].m_id, onNonConsumablePurchaseReturn);
    }
  }

  public void OnRestoreClicked()
  {
    // Re-store Purchase to get the un-consumed or non-consumable purchase status
    IAPAgent.Instance.restorePurchases(onRestorePurchaseReturn);
  }

  public void OnQuitClicked()
  {
    Application.Quit();
  }
  #endregion

  #region Callback
  private void onInit(IAPCode _result, string _error)
  {
    string msg = "IAP Status: " + _result.ToString();

    // with Message
    if (_error != string.Empty)
    {
      // Append the Error Message
      msg += " , Message: " + _error;
    }

    // show the result
    m_uiTextMsg.text = msg;
  }

  private void onConsumablePurchaseReturn(IAPCode result, string _error, string _productId, string _trandsId, string[] _validateData)
  {
    m_msg = string.Format("onConsumablePurchaseReturn For Id: {0} Result: {1}", _productId, result.ToString());

    // with Error Message
    if (_error != string.Empty)
    {
      m_msg = m_msg + " , Message: " + _error;
    }

    // show the result
    m_uiTextMsg.text = m_msg;
  }

  private void onNonConsumablePurchaseReturn(IAPCode result, string _error, string _productId, string _trandsId, string[] _validateData)
  {
    m_msg = string.Format("onNonConsumablePurchaseReturn For Id: {0} Result: {1}", _productId, result.ToString());

    // with Error Message
    if (_error != string.Empty)
    {
      m_msg = m_msg + " , Message: " + _error;
    }

    // show the result
    m_uiTextMsg.text = m_msg;
  }

  private void onQueryProductReturned(IAPCode result, string _error, List<IAPProduct> _listOfProduct, List<string> _listOfOwnItems)
  {
    m_msg = "Query Result: " + result.ToString();

    // with Error Message
    if (_error != string.Empty)
    {
      m_msg = m_msg + " , Message: " + _error;
    }

    // Success with List of the item product
    if (result == IAPCode.SUCCESS && _listOfProduct != null)
    {
      // Result content
      if (_listOfProduct != null)
      {
        // Assign the return list
        m_shopProducts = _listOfProduct;

        // Display the Product Counting
        m_msg = m_msg + ", total Product: " + _listOfProduct.Count;
      }

      // Display the Owned Products
      if (_listOfOwnItems != null)
      {
        m_msg = m_msg + ", total Own Products: " + _listOfOwnItems.Count + ", Please consider to either consume the items or pass in things to player";
      }

      // To Add List of Options
      List<Dropdown.OptionData> listOfItem = new List<Dropdown.OptionData>();

      // convert from Data list to Options
      for (int i=0; i<m_shopProducts.Count; i++)
      {
        listOfItem.Add(new Dropdown.OptionData(m_shopProducts[i].m_name));
      }

      // add the Option list
      m_uiDropDownList.AddOptions(listOfItem);
    }

    // show the result
    m_uiTextMsg.text = m_msg;
  }

  private void onRestorePurchaseReturn(IAPCode result, string _error, List<string> _purchases)
  {
    // Display API result
    m_msg = "RestorePurchasesReturn Result: " + result.ToString();

    // with Error Message
    if (_error != string.Empty)
    {
      m_msg = m_msg + " , Message: " + _error;
    }

    // success
    if (result == IAPCode.SUCCESS)
    {
      // Indicate Purchase Restored
      m_msg = m_msg + ", total Product: " + _purchases.Count + "\nContent: ";
    }

    if (_purchases != null)
    {
      for (int x = 0; x < _purchases.Count; x++)
      {
        // show item id
        m_msg = m_msg + _purchases[x] + ",";

        // Check consumable item
        if (_purchases[x] == _identifiers[0])
        {
          // consume item
          IAPAgent.Instance.consumeConsumableItems(_purchases[x], onConsumablePurchaseReturn);
        }
      }
    }

    // show the result
    m_uiTextMsg.text = m_msg;
  }
  #endregion
}
