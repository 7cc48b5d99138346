/*
 * Keeps the current player's item counts in a list of nine entries and stores them as one string
 * in the player save system, under PlayerSystem.CurrentPlayer plus "_hSI". init has to run first,
 * since it creates the list that every other method reads. It then loads the saved string, checks
 * and upgrades the older format or falls back to zero amounts, and saves again. Getters, checks
 * and add methods all find an entry by item id through findItemIndex. Save writes the list back
 * together with the shop's purchase limit string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerInventory
{	
	/// <summary>
	/// Format of the loaded data: 0 marks the older format, which init converts and re-saves as 1,
	/// and both reset methods also set 1. Save writes it as the first field.
	/// </summary>
	protected int 		m_version;
	
	/// <summary>
	/// Holds one entry per item in the order built by initInventoryData, and that order is also the
	/// order of entries in the saved string.
	/// </summary>
	protected List<ItemStruct> m_inviData;
	
	public PlayerInventory()
	{
	
	}
	
	/// <summary>
	/// Calling init again rebuilds the list first, so amounts held in memory are dropped before the
	/// saved data is applied.
	/// </summary>
	public void init()
	{
		// init all the data
		initInventoryData();
		
		// load Inventory Data
		string inventoryString = PlayerSaveSystem.getInstance().getStringData(PlayerSystem.CurrentPlayer+"_hSI", string.Empty);
		
		LogUtil.Log("Load Inventory Data: "+inventoryString);
		
		bool bUseDefault = false;
		
		
		// load inventory string
		if(inventoryString != string.Empty)
		{
			// The stored form is version, data and MD5 hash of the data, joined by '|', where the
			// data looks like "GOLD:0,FRUIT:3" followed by ';' and the shop limit text. So
			// invStr[0] is the version, invStr[1] the data and invStr[2] the hash.
			string[] invStr = inventoryString.Split('|');
			
			m_version = int.Parse(invStr[0]);
			
			switch(m_version)
			{
				// Older data is applied only when its hash matches. On success the version moves
				// to 1 and the data is saved at once in the current layout, so later loads take
				// the version 1 path.
				case 0:		//	backward compatibity			2012.01.16
					
					// check integrity
					if(Util.verifyMd5Hash(invStr[1], invStr[2]))
					{
						// apply the String, transfrom the data
						if(!processInventoryString_0(invStr[1]))
						{
							// Parsing failed, so the amounts applied before the failure are
							// replaced by the reset below.
							bUseDefault = true;
						}
						else
						{
							m_version = 1;
							
							//	save the newly written format		2012.1.16
							Save();
						}
					}
					else
					{
						// A hash mismatch is handled like a failed parse, and the saved data is
						// replaced with zero amounts.
						bUseDefault = true;
					}
					break;
				case 1:
				// Version 1 and any unknown version are parsed without checking the hash, and the
				// parse result is not used. A failing string therefore keeps whatever entries were
				// applied, and no defaults are written.
				default:
					// apply the String
					processInventoryString(invStr[1]);
					break;
			}
		}
		
		// Reached both for a missing save and for rejected version 0 data. The zeroed inventory is
		// saved at once so the next init finds a string it can load.
		if(inventoryString == string.Empty || bUseDefault == true)
		{
			// use default settings
			resetInventory();
			
			// save as default
			Save();
		
		}
	}
	
	// all the inventory function
	protected void initInventoryData()
	{
		// Amounts start at 0, and the limits cap what setItemAmount and addItemAmount store:
		// 9999999 for gold, 5 for FP_ENTRY, 999 for FP_EXENTRY and 30 for the rest. An entry added
		// here also appears in the saved string and in checkPowerItemisFull.
		m_inviData = new List<ItemStruct>();
		
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.GOLD, 	m_itemAmount = 0, 	m_itemLimit = 9999999, 	m_useCost= 1, 	m_itemName = StringTable.getString(46), 		m_itemTex = string.Empty,					m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = 46});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.FRUIT, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(40), 			m_itemTex = "end_bns_fruit",				m_itemType = TileScript.CELL_TYPE.FRUIT_05, 			m_itemNameId = 40});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.FORK, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(41), 		m_itemTex = "end_bns_blaster",				m_itemType = TileScript.CELL_TYPE.COMBINED_FREEZEDBUG, 	m_itemNameId = 41});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.SHUFFLE, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(42), 		m_itemTex = "end_bns_shockwave",			m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = 42});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.K_BUG, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(21), 		m_itemTex = "end_bns_killer",				m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = 21});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.G_PLANT, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(23), 			m_itemTex = "end_bns_foster",				m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = 23});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.CONVERTER, 	m_itemAmount = 0, 	m_itemLimit = 30, 		m_useCost= 1, 	m_itemName = StringTable.getString(25), m_itemTex = "end_bns_converter",			m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = 25});
		// Both FP entries carry name id -1 and a literal m_itemName, but getItemName looks up the
		// id, not this field.
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.FP_ENTRY, 	m_itemAmount = 0, 	m_itemLimit = 5, 	m_useCost= 1, 	m_itemName = "Sparks", m_itemTex = "end_bns_converter",			m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = -1});
		m_inviData.Add(new ItemStruct(){m_itemId = ItemID.FP_EXENTRY, 	m_itemAmount = 0, 	m_itemLimit = 999, 	m_useCost= 1, 	m_itemName = "Sparks", m_itemTex = "end_bns_converter",			m_itemType = TileScript.CELL_TYPE.EMPTY_SLOT, 			m_itemNameId = -1});		
	}
			
	/// <summary>
	/// Changes memory only and calls no Save, so the stored inventory stays as it was until
	/// something else saves.
	/// </summary>
	public void resetTutorialInventory()
	{		
		m_version = 1;
		
		setItemAmount(ItemID.GOLD, 8000);			
		setItemAmount(ItemID.FRUIT, 1);
		setItemAmount(ItemID.FORK, 0);			
		setItemAmount(ItemID.SHUFFLE, 0);			
		setItemAmount(ItemID.K_BUG, 0);			
		setItemAmount(ItemID.G_PLANT, 0);
		setItemAmount(ItemID.CONVERTER, 0);
		setItemAmount(ItemID.FP_ENTRY, 5);
		setItemAmount(ItemID.FP_EXENTRY, 0);
	}
	
	public void resetInventoryName()
	{
	}
	
	/// <summary>
	/// used to reset after loading tutorial
	/// </summary>
	public void reloadAfterTutorialInventory()
	{
		// Reloading from the saved string discards the amounts set by resetTutorialInventory,
		// unless they were saved in between.
		init();
	}
	
	/// <summary>
	/// Zeroes every entry without saving; init saves straight after calling it.
	/// </summary>
	protected void resetInventory()
	{
		m_version = 1;
		
		setItemAmount(ItemID.GOLD, 0);
		setItemAmount(ItemID.FRUIT, 0);
		setItemAmount(ItemID.FORK, 0);
		setItemAmount(ItemID.SHUFFLE, 0);
		setItemAmount(ItemID.K_BUG, 0);
		setItemAmount(ItemID.G_PLANT, 0);
		setItemAmount(ItemID.CONVERTER, 0);
		setItemAmount(ItemID.FP_ENTRY, 0);
		setItemAmount(ItemID.FP_EXENTRY, 0);		
	}

	
	// distinguish of string processing
	protected bool processInventoryString_0(string _input)
	{
		// Any error in any entry, or a missing shop part after ';', ends parsing and returns
		// false, leaving the entries set before it in place.
		try
		{
			string[] splitData = _input.Split(';');
			
			string[] itemStr 	= splitData[0].Split(',');
			
			// handle item amount
			foreach(string itmEntryStr in itemStr)
			{
				string[] itmDetails = itmEntryStr.Split(':');
				
				// The saved number goes through Util.encryptInt before it is stored, the
				// counterpart of the Util.decryptInt that getInventoryString applies when writing.
				// The id text must match an ItemID name exactly, or Enum.Parse throws.
				setItemAmount((ItemID)Enum.Parse(typeof(ItemID), itmDetails[0]), Util.encryptInt(int.Parse(itmDetails[1])));
			}			
			
			// apply the last count of FP_entry if it exceed the current entry bonus						2011.12.7
			setItemAmount(ItemID.FP_ENTRY, 5);			
			// Whatever the older data held for FP_EXENTRY is cleared as well.
			setItemAmount(ItemID.FP_EXENTRY, 0);
			
			// purchase restrication
			ShopSystem.getInstance().setGameShopLimit(splitData[1]);
			
			// Only reached when every entry and the shop limit were applied, which lets init
			// switch to version 1 and save.
			return true;
		}
		catch(Exception e)
		{
			Debug.Log(""+e.ToString());
			
			return false;
		}
		
	}
	
	/// <summary>
	/// Unlike the version 0 parser, a bad entry is logged and skipped so the others still load.
	/// Only a failure outside the loop, such as no shop part after ';', returns false, and by then
	/// the item amounts are already set.
	/// </summary>
	protected bool processInventoryString(string _input)
	{
		try
		{
			string[] splitData = _input.Split(';');
			
			string[] itemStr 	= splitData[0].Split(',');
			
			// handle item amount
			foreach(string itmEntryStr in itemStr)
			{
				try
				{
					string[] itmDetails = itmEntryStr.Split(':');
					
					setItemAmount((ItemID)Enum.Parse(typeof(ItemID), itmDetails[0]), Util.encryptInt(int.Parse(itmDetails[1])));
				}
				catch{
					Debug.LogError("Inventory Data Transform Error: "+itmEntryStr);
				}
			}
			
			// purchase restrication
			ShopSystem.getInstance().setGameShopLimit(splitData[1]);
			return true;
		}
		catch(Exception e)
		{
			Debug.Log(""+e.ToString());
			
			return false;
		}
		
	}
	
	/// <summary>
	/// Builds version, data and hash from the current list, so the hash covers exactly the data
	/// part. The result is written under the same per-player key that init reads.
	/// </summary>
	public void Save()
	{
		string inventoryStr =getInventoryString();
		
		string invStr = m_version.ToString()+"|";
		
		invStr += inventoryStr+"|";
		
		invStr += Util.getMd5Hash(inventoryStr);
			
		PlayerSaveSystem.getInstance().setStringData(PlayerSystem.CurrentPlayer+"_hSI", invStr);
	}

	//  <ID, Item Amount, Limit, Price, Use Cost, Name index>	
	protected string getInventoryString()
	{
		// Each entry contributes only its id name and decrypted amount, e.g. "GOLD:120,FRUIT:3",
		// followed by ';' and the shop limit text.
		string invStr = string.Empty;
		
		List<string> itemList = new List<string>();
		
		foreach(ItemStruct itm in m_inviData)
		{
			itemList.Add(itm.m_itemId.ToString()+":"+ Util.decryptInt(itm.m_itemAmount).ToString());
		}
		
		invStr += string.Join(",", itemList.ToArray());
		
		invStr += ";";
		
		invStr += ShopSystem.getInstance().getGameShopLimitStr();
		
		return invStr;
	}
	
	/// <summary>
	/// When the id has no entry, each getter returns a neutral value: 0 here, then "Unknown", an
	/// empty texture name, EMPTY_SLOT, or false.
	/// </summary>
	public int getItemAmount(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			return m_inviData[idx].m_itemAmount;
		}
		
		return 0;
	}
	
	public string getItemName(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			// Looks the text up from the name id on each call, not from m_itemName.
			return StringTable.getString(m_inviData[idx].m_itemNameId);
		}
		
		return "Unknown";		
	}
	
	public string getItemTexName(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			return m_inviData[idx].m_itemTex;
		}
		
		return string.Empty;
	}
	
	public TileScript.CELL_TYPE getItemCellTypeName(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		if(idx != -1)
		{
			return m_inviData[idx].m_itemType;
		}
		
		return TileScript.CELL_TYPE.EMPTY_SLOT;
	}
	
	public bool isItemEnough(ItemID _itemId, int _amount)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			return (m_inviData[idx].m_itemAmount >= _amount);
		}
		
		return false;
	}
	
	/// <summary>
	/// Becomes true once the amount reaches the limit, which addItemAmount and setItemAmount never
	/// exceed.
	/// </summary>
	public bool isItemReachMax(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			return (m_inviData[idx].m_itemAmount >= m_inviData[idx].m_itemLimit);
		}
		
		return false;
	}
	
	public int getItemUseCost(ItemID _itemId)
	{
		int idx = findItemIndex(_itemId);
		
		if(idx != -1)
		{
			return m_inviData[idx].m_useCost;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Clamps to the range 0 to limit instead of rejecting. With 28 fruit and a limit of 30, adding
	/// 5 stores 30 and still returns true, and with 2 fruit, adding -5 stores 0. Returns false only
	/// for an unknown id, and nothing is saved.
	/// </summary>
	public bool addItemAmount(ItemID _itemId, int _amount)
	{
		int idx = findItemIndex(_itemId);
		if(idx != -1)
		{
			ItemStruct	tmpItem = m_inviData[idx];
			
			tmpItem.m_itemAmount += _amount;
			
			if(tmpItem.m_itemAmount > tmpItem.m_itemLimit)
			{
				tmpItem.m_itemAmount = tmpItem.m_itemLimit;
			}
			else if(tmpItem.m_itemAmount < 0)
			{
				tmpItem.m_itemAmount = 0;
			}
			
			m_inviData[idx] = tmpItem;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// check whether will exceed the possible limit or not...
	/// </summary>
	/// <param name="_itemId">_item identifier.</param>
	/// <param name="_amount">_amount.</param>
	public bool checkCanAddItem(ItemID _itemId, int _amount)
	{
		// Unlike addItemAmount, this refuses an overflow: 28 + 5 = 33 is above 30, so it returns
		// false, while 28 + 2 = 30 returns true.
		int idx = findItemIndex(_itemId);
		if(idx != -1)
		{
			return (m_inviData[idx].m_itemAmount+_amount <= m_inviData[idx].m_itemLimit);
		}
		
		return false;
	}
	
	/// <summary>
	/// True only when every entry except gold, the two FP entries included, is at or above its
	/// limit. An empty list also gives true.
	/// </summary>
	public bool checkPowerItemisFull()
	{
		for(int i = 0; i < m_inviData.Count; i++)
		{
			if( m_inviData[i].m_itemId == ItemID.GOLD)		continue;			// dont count gold
			
			if(m_inviData[i].m_itemAmount < m_inviData[i].m_itemLimit)	return false;
		}		
		return true;
	}
	
	/// <summary>
	/// Caps at the limit but, unlike addItemAmount, passes a negative amount through unchanged.
	/// Setting gold to 8000, for example, keeps 8000 because the limit is 9999999.
	/// </summary>
	protected bool setItemAmount(ItemID _itemId, int _amount)
	{
		int idx = findItemIndex(_itemId);
		if(idx != -1)
		{
			ItemStruct	tmpItem = m_inviData[idx];
			
			tmpItem.m_itemAmount = _amount;
			
			if(tmpItem.m_itemAmount > tmpItem.m_itemLimit)
			{
				tmpItem.m_itemAmount = tmpItem.m_itemLimit;
			}			
			
			m_inviData[idx] = tmpItem;
			
			return true;
		}
		
		return false;
	}
	
	protected int findItemIndex(ItemID _itemId)
	{
		// Returns the index of the first entry with that id, or -1, which every caller checks
		// before indexing.
		return m_inviData.FindIndex(ni => ni.m_itemId == _itemId);
	}
}
