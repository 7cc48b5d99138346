/*
 * Keeps a process-wide catalog of hive boosts, eight regular ones and twenty-four tied to a
 * supreme alien type, and deals them out to a row of slots. The constructor (or reset) builds the
 * catalog. initBoosts then sets each supreme entry's level from the player's meta data and fills a
 * draw pool. getNewSlotResult moves one boost from that pool to a selected list and builds filler
 * tiles for the other slots; returnSlot moves a boost back. Level-scaled numbers feed both the
 * text getters and getHiveBoostVars, which turns ids into in-game values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through Instance once createInstance has run; the constructor is public, so other
/// instances with their own catalog and pools can also be made.
/// </summary>
public class BoostSystem
{
	/// <summary>
	/// Creates the shared instance only on the first call; later calls keep the existing one with
	/// its pools and levels.
	/// </summary>
	public static void createInstance()
	{
		if (m_instance == null)
		{
			m_instance = new BoostSystem();
		}
	}

	/// <summary>
	/// Returns null until createInstance has been called.
	/// </summary>
	public static BoostSystem Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// Builds the catalog in a fixed order: the eight regular boosts first, then Supreme_01 to
	/// Supreme_24.
	/// </summary>
	public BoostSystem()
	{
		// The selected list starts empty; the available pool is not created here but by
		// initBoosts, which must run before getNewSlotResult or returnSlot use it.
		m_selectedBoosts = new List<HiveBoostId>();
		m_hiveBoosts = new List<HiveBoostStruct>();
		// Regular boosts carry SUPREME_TYPE.NONE and no scaling values; their name and description
		// come straight from the string table.
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_01,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(64),
			m_description = StringTable.getString(65)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_02,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(66),
			m_description = StringTable.getString(67)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_03,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(68),
			m_description = StringTable.getString(69)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_04,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(70),
			m_description = StringTable.getString(71)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_05,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(72),
			m_description = StringTable.getString(73)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_06,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(74),
			m_description = StringTable.getString(75)
		});
        m_hiveBoosts.Add(new HiveBoostStruct
        {
            m_id = HiveBoostId.Boost_07,
            m_isBoostBelongSupreme = false,
            m_total = 1,
            m_sType = SupremeScript.SUPREME_TYPE.NONE,
            m_name = StringTable.getString(232),
            m_description = StringTable.getString(233)
        });
        // Boost_08 has m_total 2, so initBoosts puts two copies of it in the draw pool, doubling
        // its chance in a random draw.
        m_hiveBoosts.Add(new HiveBoostStruct
        {
            m_id = HiveBoostId.Boost_08,
            m_isBoostBelongSupreme = false,
            m_total = 2,
            m_sType = SupremeScript.SUPREME_TYPE.NONE,
            m_name = StringTable.getString(234),
            m_description = StringTable.getString(235)
        });

        // Supreme entries pair each id with one ALIEN_EVOLVE type. m_baseCalc is the value at
        // level 1, m_calcMul is added per further level, and m_descVar is the template for the
        // next-level preview. For this entry, level 4 gives 30 + 2 * 3 = 36.
        m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_01,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1,
            m_name = StringTable.getString(90),
			m_description = StringTable.getString(204),
            m_descVar = StringTable.getString(238),
            m_baseCalc = 30,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_02,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_2,
            m_name = StringTable.getString(92),
			m_description = StringTable.getString(205),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 2
		});
		// Large scaling values: level 3 gives 10000 + 10000 * 2 = 30000, which the "N0" format in
		// the text getters shows with group separators.
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_03,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_3,
            m_name = StringTable.getString(94),
			m_description = StringTable.getString(206),
            m_descVar = StringTable.getString(239),
            m_baseCalc = 10000,
            m_calcMul = 10000
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_04,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_4,
            m_name = StringTable.getString(96),
			m_description = StringTable.getString(207),
            m_descVar = StringTable.getString(239),
            m_baseCalc = 50000,
            m_calcMul = 10000
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_05,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_5,
            m_name = StringTable.getString(98),
			m_description = StringTable.getString(208),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 3,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_06,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_6,
            m_name = StringTable.getString(100),
			m_description = StringTable.getString(209),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_07,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_7,
            m_name = StringTable.getString(102),
			m_description = StringTable.getString(210),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_08,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_8,
            m_name = StringTable.getString(104),
			m_description = StringTable.getString(211),
            m_descVar = StringTable.getString(240),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_09,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_9,
            m_name = StringTable.getString(106),
			m_description = StringTable.getString(212),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 5,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_10,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_10,
            m_name = StringTable.getString(108),
			m_description = StringTable.getString(213),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 4,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_11,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_11,
            m_name = StringTable.getString(110),
			m_description = StringTable.getString(214),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_12,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_12,
            m_name = StringTable.getString(112),
			m_description = StringTable.getString(215),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_13,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_13,
            m_name = StringTable.getString(179),
			m_description = StringTable.getString(216),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 5,
            m_calcMul = 3
		});
		// Base and step of 1, so the value equals the level: level 5 gives 1 + 1 * 4 = 5.
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_14,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_14,
            m_name = StringTable.getString(181),
			m_description = StringTable.getString(217),
            m_descVar = StringTable.getString(238),
            m_baseCalc = 1,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_15,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_15,
            m_name = StringTable.getString(183),
			m_description = StringTable.getString(218),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 20,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_16,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_16,
            m_name = StringTable.getString(185),
			m_description = StringTable.getString(219),
            m_descVar = StringTable.getString(240),
            m_baseCalc = 100,
            m_calcMul = 20
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_17,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_17,
            m_name = StringTable.getString(187),
			m_description = StringTable.getString(220),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 4,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_18,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_18,
            m_name = StringTable.getString(189),
			m_description = StringTable.getString(221),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 200,
            m_calcMul = 20
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_19,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_19,
            m_name = StringTable.getString(191),
			m_description = StringTable.getString(222),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_20,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_20,
            m_name = StringTable.getString(193),
			m_description = StringTable.getString(223),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_21,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_21,
            m_name = StringTable.getString(195),
			m_description = StringTable.getString(228),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_22,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_22,
            m_name = StringTable.getString(197),
			m_description = StringTable.getString(229),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 50,
            m_calcMul = 25
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_23,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_23,
            m_name = StringTable.getString(199),
			m_description = StringTable.getString(230),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 200,
            m_calcMul = 50
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_24,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24,
			m_name = StringTable.getString(201),
			m_description = StringTable.getString(231),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 20,
            m_calcMul = 10
		});
	}

	/// <summary>
	/// Rebuilds the catalog with the same entries as the constructor; the new entries do not set
	/// m_level, so levels raised by initBoosts or addNewAlien are dropped. The available and
	/// selected lists are left as they are, so initBoosts is needed afterwards to refresh levels
	/// and the pool.
	/// </summary>
	public void reset()
	{
		// Clearing first keeps one entry per id; without it the FindIndex lookups would keep
		// finding the old, leveled entries at the front.
		m_hiveBoosts.Clear();
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_01,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(64),
			m_description = StringTable.getString(65)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_02,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(66),
			m_description = StringTable.getString(67)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_03,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(68),
			m_description = StringTable.getString(69)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_04,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(70),
			m_description = StringTable.getString(71)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_05,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(72),
			m_description = StringTable.getString(73)
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Boost_06,
			m_isBoostBelongSupreme = false,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.NONE,
			m_name = StringTable.getString(74),
			m_description = StringTable.getString(75)
		});
        m_hiveBoosts.Add(new HiveBoostStruct
        {
            m_id = HiveBoostId.Boost_07,
            m_isBoostBelongSupreme = false,
            m_total = 1,
            m_sType = SupremeScript.SUPREME_TYPE.NONE,
            m_name = StringTable.getString(232),
            m_description = StringTable.getString(233)
        });
        m_hiveBoosts.Add(new HiveBoostStruct
        {
            m_id = HiveBoostId.Boost_08,
            m_isBoostBelongSupreme = false,
            m_total = 2,
            m_sType = SupremeScript.SUPREME_TYPE.NONE,
            m_name = StringTable.getString(234),
            m_description = StringTable.getString(235)
        });
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_01,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1,
            m_name = StringTable.getString(90),
			m_description = StringTable.getString(204),
            m_descVar = StringTable.getString(238),
            m_baseCalc = 30,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_02,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_2,
            m_name = StringTable.getString(92),
			m_description = StringTable.getString(205),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_03,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_3,
            m_name = StringTable.getString(94),
			m_description = StringTable.getString(206),
            m_descVar = StringTable.getString(239),
            m_baseCalc = 10000,
            m_calcMul = 10000
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_04,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_4,
            m_name = StringTable.getString(96),
			m_description = StringTable.getString(207),
            m_descVar = StringTable.getString(239),
            m_baseCalc = 50000,
            m_calcMul = 10000
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_05,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_5,
            m_name = StringTable.getString(98),
			m_description = StringTable.getString(208),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 3,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_06,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_6,
            m_name = StringTable.getString(100),
			m_description = StringTable.getString(209),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_07,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_7,
            m_name = StringTable.getString(102),
			m_description = StringTable.getString(210),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_08,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_8,
            m_name = StringTable.getString(104),
			m_description = StringTable.getString(211),
            m_descVar = StringTable.getString(240),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_09,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_9,
            m_name = StringTable.getString(106),
			m_description = StringTable.getString(212),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 5,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_10,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_10,
            m_name = StringTable.getString(108),
			m_description = StringTable.getString(213),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 4,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_11,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_11,
            m_name = StringTable.getString(110),
			m_description = StringTable.getString(214),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_12,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_12,
            m_name = StringTable.getString(112),
			m_description = StringTable.getString(215),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_13,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_13,
            m_name = StringTable.getString(179),
			m_description = StringTable.getString(216),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 5,
            m_calcMul = 3
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_14,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_14,
            m_name = StringTable.getString(181),
			m_description = StringTable.getString(217),
            m_descVar = StringTable.getString(238),
            m_baseCalc = 1,
            m_calcMul = 1
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_15,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_15,
            m_name = StringTable.getString(183),
			m_description = StringTable.getString(218),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 20,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_16,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_16,
            m_name = StringTable.getString(185),
			m_description = StringTable.getString(219),
            m_descVar = StringTable.getString(240),
            m_baseCalc = 100,
            m_calcMul = 20
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_17,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_17,
            m_name = StringTable.getString(187),
			m_description = StringTable.getString(220),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 4,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_18,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_18,
            m_name = StringTable.getString(189),
			m_description = StringTable.getString(221),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 200,
            m_calcMul = 20
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_19,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_19,
            m_name = StringTable.getString(191),
			m_description = StringTable.getString(222),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 10
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_20,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_20,
            m_name = StringTable.getString(193),
			m_description = StringTable.getString(223),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 50,
            m_calcMul = 5
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_21,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_21,
            m_name = StringTable.getString(195),
			m_description = StringTable.getString(228),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 10,
            m_calcMul = 2
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_22,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_22,
            m_name = StringTable.getString(197),
			m_description = StringTable.getString(229),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 50,
            m_calcMul = 25
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_23,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_23,
            m_name = StringTable.getString(199),
			m_description = StringTable.getString(230),
            m_descVar = StringTable.getString(237),
            m_baseCalc = 200,
            m_calcMul = 50
		});
		m_hiveBoosts.Add(new HiveBoostStruct
		{
			m_id = HiveBoostId.Supreme_24,
			m_isBoostBelongSupreme = true,
			m_total = 1,
			m_sType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24,
			m_name = StringTable.getString(201),
			m_description = StringTable.getString(231),
            m_descVar = StringTable.getString(236),
            m_baseCalc = 20,
            m_calcMul = 10
		});
	}

	/// <summary>
	/// Recomputes supreme levels and rebuilds the draw pool from scratch, discarding its old
	/// contents. The selected list is not touched, so a boost still held in a slot can also sit in
	/// the new pool.
	/// </summary>
	public void initBoosts()
	{
		m_availableBoosts = new List<HiveBoostId>();
		// Walks the catalog in order, so the pool lists regular boosts before supreme ones;
		// supreme draws in getNewSlotResult depend on this order.
		for (int i = 0; i < m_hiveBoosts.Count; i++)
		{
			if (m_hiveBoosts[i].m_isBoostBelongSupreme)
			{
				// Read, change and write back, so the new level lands in the list even when its
				// elements are value types.
				HiveBoostStruct newVal = m_hiveBoosts[i];
				// The level is the m_counter of the record getMaxAlienByType returns for this
				// entry's supreme type.
				newVal.m_level = PlayerSystem.getInstance().getMetaData().getMaxAlienByType(m_hiveBoosts[i].m_sType).m_counter;
				// Clamped to MAX_LEVEL: a counter of 12 gives level 9.
				if (newVal.m_level > MAX_LEVEL) newVal.m_level = MAX_LEVEL;
				m_hiveBoosts[i] = newVal;

				// A supreme boost enters the pool only when its level came out above zero, once
				// per m_total.
				if (m_hiveBoosts[i].m_level > 0)
				{
					for (int j = 0; j < m_hiveBoosts[i].m_total; j++)
					{
						m_availableBoosts.Add(m_hiveBoosts[i].m_id);
					}
				}
			}
			else
			{
				// Regular boosts always enter the pool, once per m_total.
				for (int j = 0; j < m_hiveBoosts[i].m_total; j++)
				{
					m_availableBoosts.Add(m_hiveBoosts[i].m_id);
				}
			}
		}
	}

    /// <summary>
    /// Fills _slotNumIncludeSelected slots: one random slot shows the boost actually won, and the
    /// rest show other boosts for the animation. The won boost leaves the pool for the selected
    /// list and is returned; _indexSelected tells the caller which slot holds it.
    /// </summary>
    public HiveBoostId getNewSlotResult(int _slotNumIncludeSelected, bool _supremeAlien, bool _isDoomed, out SlotAnimationInfo[] _changingSlots, out int _indexSelected)
	{
		// Random.Range with int arguments excludes the upper bound, so for 3 slots the winning
		// slot is 0, 1 or 2.
		_indexSelected = UnityEngine.Random.Range(0, _slotNumIncludeSelected);
		_changingSlots = new SlotAnimationInfo[_slotNumIncludeSelected];

		List<int> tempIndices = new List<int>();
		
		// Collects every other slot index in ascending order; these get filler tiles below.
		for (int i = 0; i < _slotNumIncludeSelected; i++)
		{
			if (i != _indexSelected)
			{
				tempIndices.Add(i);
			}
		}

		int selectedAvailableIndex = 0;
		bool isDoomedExists = false;
		// When _isDoomed is set, one Boost_08 is held out of the pool during this draw.
		// List.Remove takes only its first occurrence, and isDoomedExists records that it must be
		// put back at the end.
		if (_isDoomed && m_availableBoosts.Contains(HiveBoostId.Boost_08))
		{
			isDoomedExists = true;
			m_availableBoosts.Remove(HiveBoostId.Boost_08);
		}
		// A supreme draw takes the first supreme id in pool order, not a random one; if the pool
		// holds none, the index stays 0 and the first pool entry is taken.
		if (_supremeAlien)
		{
			for (int i = 0; i < m_availableBoosts.Count; i++)
			{
				// Any id whose enum value lies between Supreme_01 and Supreme_24 counts as supreme
				// here.
				if (m_availableBoosts[i] >= HiveBoostId.Supreme_01 && m_availableBoosts[i] <= HiveBoostId.Supreme_24)
				{
					selectedAvailableIndex = i;
					break;
				}
			}
		}
		else
		{
			// Uniform over pool entries, so ids with several copies weigh more.
			selectedAvailableIndex = UnityEngine.Random.Range(0, m_availableBoosts.Count);
		}

		HiveBoostId selectedBoost = m_availableBoosts[selectedAvailableIndex];
		// Removing by index takes out exactly the drawn copy and leaves any other copies of the
		// same id in the pool.
		m_availableBoosts.RemoveAt(selectedAvailableIndex);

		// Filler candidates are the remaining pool plus boosts that earlier calls handed out. The
		// current pick is not yet in m_selectedBoosts, so it is never offered as filler. Each
		// filler slot consumes one candidate, so at least _slotNumIncludeSelected - 1 candidates
		// are needed.
		List<HiveBoostId> tempResolve = new List<HiveBoostId>();
		tempResolve.AddRange(m_availableBoosts.ToArray());
		tempResolve.AddRange(m_selectedBoosts.ToArray());

		_changingSlots[_indexSelected] = new SlotAnimationInfo();
		// Looks up the catalog entry to choose the tile art and the level shown on the winning
		// slot.
		int temp = findIndexFromId(selectedBoost);
		if (m_hiveBoosts[temp].m_isBoostBelongSupreme)
		{
			_changingSlots[_indexSelected].m_texturePack = TileSpriteSheet.Instance.supremeTex;
            // Supreme tiles are looked up by the enum name plus "_STILL", e.g.
            // ALIEN_EVOLVE_3_STILL, on the supreme texture.
            _changingSlots[_indexSelected].m_stillAni = TileSpriteSheet.Instance.getSupremeTileAnimationByName(m_hiveBoosts[temp].m_sType + "_STILL");
		}
		else
		{
			_changingSlots[_indexSelected].m_texturePack = TileSpriteSheet.Instance.boostTex;
            // Regular tiles use the boost id's own name, e.g. Boost_05, on the boost texture.
            _changingSlots[_indexSelected].m_stillAni = TileSpriteSheet.Instance.getBoostByName(selectedBoost.ToString());
		}
        // The level is copied for display; regular boosts pass on whatever level their entry
        // holds.
        _changingSlots[_indexSelected].m_level = m_hiveBoosts[temp].m_level;

        // Fills the remaining slots in index order, drawing without replacement, so two fillers in
        // one spin repeat an id only if the candidate list holds it twice.
        while (tempIndices.Count > 0)
		{
			int currId = tempIndices[0];
			tempIndices.RemoveAt(0);
			// Random.Range(0, Count) picks any remaining candidate; removing it keeps later slots
			// from reusing that exact entry.
			int rand = UnityEngine.Random.Range(0, tempResolve.Count);
			HiveBoostId selectedAlt = tempResolve[rand];
			tempResolve.RemoveAt(rand);

			_changingSlots[currId] = new SlotAnimationInfo();
			temp = findIndexFromId(selectedAlt);
			if (m_hiveBoosts[temp].m_isBoostBelongSupreme)
			{
				_changingSlots[currId].m_texturePack = TileSpriteSheet.Instance.supremeTex;
                _changingSlots[currId].m_stillAni = TileSpriteSheet.Instance.getSupremeTileAnimationByName(m_hiveBoosts[temp].m_sType + "_STILL");
			}
			else
			{
				_changingSlots[currId].m_texturePack = TileSpriteSheet.Instance.boostTex;
				_changingSlots[currId].m_stillAni = TileSpriteSheet.Instance.getBoostByName(selectedAlt.ToString());
			}
            _changingSlots[currId].m_level = m_hiveBoosts[temp].m_level;
        }

		// Recorded only after the fillers are built; returnSlot later moves it back to the pool.
		m_selectedBoosts.Add(selectedBoost);

		// The held-out Boost_08 goes back at the end of the pool.
		if (isDoomedExists)
		{
			m_availableBoosts.Add(HiveBoostId.Boost_08);
		}

        return selectedBoost;
	}

	/// <summary>
	/// Undoes a pick: List.Remove drops one matching entry from the selected list, and the id is
	/// appended to the pool even when it was not found among the selected ones.
	/// </summary>
	public void returnSlot(HiveBoostId _id)
	{
		m_selectedBoosts.Remove(_id);
		m_availableBoosts.Add(_id);
	}

	/// <summary>
	/// Raises the level of the entry matching this supreme type by one, up to MAX_LEVEL; types with
	/// no entry are ignored. The pool is not changed, so an entry rising from level 0 becomes
	/// drawable only at the next initBoosts.
	/// </summary>
	public void addNewAlien(SupremeScript.SUPREME_TYPE _supremeId)
	{
		int index = findIndexFromSupremeAlien(_supremeId);
		if(index != -1)
		{
			HiveBoostStruct pers = m_hiveBoosts[index];
			pers.m_level++;
			if (pers.m_level > MAX_LEVEL) pers.m_level = MAX_LEVEL;
			m_hiveBoosts[index] = pers;
		}
	}

	/// <summary>
	/// Returns the stored string-table name, or an empty string for an id not in the catalog.
	/// </summary>
	public string getHiveBoostName(HiveBoostId _id)
	{
		int index = findIndexFromId(_id);
		if(index != -1)
		{
			return m_hiveBoosts[index].m_name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Supreme descriptions are format templates filled with the value for the current level; ids
	/// not in the catalog give an empty string.
	/// </summary>
	public string getHiveBoostDescription(HiveBoostId _id)
	{
		int index = findIndexFromId(_id);
		if(index != -1)
		{
			if(m_hiveBoosts[index].m_isBoostBelongSupreme)
			{
				// Level 0 shows the level-1 value, so levels 0 and 1 read the same: Supreme_02
				// shows 10 for both.
				if (m_hiveBoosts[index].m_level == 0)
				{
                    return string.Format(m_hiveBoosts[index].m_description, m_hiveBoosts[index].m_baseCalc.ToString("N0"));
				}
				// value = base + step * (level - 1): Supreme_02 at level 4 gives 10 + 2 * 3 = 16.
				// "N0" adds group separators for the current culture and drops decimals.
				return string.Format(m_hiveBoosts[index].m_description, (m_hiveBoosts[index].m_baseCalc + (m_hiveBoosts[index].m_calcMul * (m_hiveBoosts[index].m_level - 1))).ToString("N0"));
			}
			// Regular boost descriptions are returned as stored, without formatting.
			return m_hiveBoosts[index].m_description;
		}
		return string.Empty;
	}

    /// <summary>
    /// Same result as getHiveBoostDescription but found by supreme type; passing NONE matches the
    /// first regular entry and returns its plain description.
    /// </summary>
    public string getHiveBoostDescriptionBySupremeType(SupremeScript.SUPREME_TYPE _id)
    {
        int index = findIndexFromSupremeAlien(_id);
        if (index != -1)
        {
            if (m_hiveBoosts[index].m_isBoostBelongSupreme)
            {
                if (m_hiveBoosts[index].m_level == 0)
                {
                    return string.Format(m_hiveBoosts[index].m_description, m_hiveBoosts[index].m_baseCalc.ToString("N0"));
                }
                return string.Format(m_hiveBoosts[index].m_description, (m_hiveBoosts[index].m_baseCalc + (m_hiveBoosts[index].m_calcMul * (m_hiveBoosts[index].m_level - 1))).ToString("N0"));
            }
            return m_hiveBoosts[index].m_description;
        }
        return string.Empty;
    }

    /// <summary>
    /// Previews the value one level up, wrapped in string 241; at MAX_LEVEL string 242 is returned
    /// instead.
    /// </summary>
    public string getHiveBoostNextLevelDescriptionBySupremeType(SupremeScript.SUPREME_TYPE _id)
    {
        int index = findIndexFromSupremeAlien(_id);
        if (index != -1)
        {
            if (m_hiveBoosts[index].m_isBoostBelongSupreme)
            {
                if (m_hiveBoosts[index].m_level == MAX_LEVEL)
                {
                    return StringTable.getString(242);
                }
                // The next level's value is base + step * level: Supreme_06 at level 2 gives 10 +
                // 5 * 2 = 20, which is what getHiveBoostDescription shows once the level reaches
                // 3.
                string val = string.Format(m_hiveBoosts[index].m_descVar, (m_hiveBoosts[index].m_baseCalc + (m_hiveBoosts[index].m_calcMul * m_hiveBoosts[index].m_level)).ToString("N0"));
                return string.Format(StringTable.getString(241), val);
            }
            // Reached for NONE, which matches a regular entry; that entry's plain description is
            // returned.
            return m_hiveBoosts[index].m_description;
        }
        return string.Empty;
    }

    /// <summary>
    /// Small boost icon: the sprite named after the id with "_s" appended, e.g. Boost_03_s, and the
    /// UVs of its first frame.
    /// </summary>
    public Vector2[] getUVsByHiveBoostId(HiveBoostId _id)
    {
        return TileSpriteSheet.Instance.getBoostByName(_id.ToString() + "_s").getUVsByIndex(0);
    }

    /// <summary>
    /// Overload for callers holding a name rather than an id; same "_s" lookup.
    /// </summary>
    public Vector2[] getUVsByHiveBoostId(string _name)
    {
        return TileSpriteSheet.Instance.getBoostByName(_name + "_s").getUVsByIndex(0);
    }

    /// <summary>
    /// Turns boost ids into gameplay values at the current levels, one result per input position.
    /// Ids missing from the catalog and all regular boosts leave their position at the array's
    /// default value.
    /// </summary>
    public HiveBoostInGame[] getHiveBoostVars(HiveBoostId[] _ids)
    {
        HiveBoostInGame[] result = new HiveBoostInGame[_ids.Length];
        for(int i = 0;i < _ids.Length;i++)
        {
            int index = findIndexFromId(_ids[i]);
            if(index == -1)
            {
                continue;
            }
            HiveBoostStruct temp = m_hiveBoosts[index];
            switch(_ids[i])
            {
                // Integer-valued supremes: m_intVar1 = base + (level - 1) * step. Supreme_08 at
                // level 3 gives 50 + 2 * 10 = 70. At level 0 this gives base minus one step, e.g.
                // 28 for Supreme_01.
                case HiveBoostId.Supreme_01:
                case HiveBoostId.Supreme_03:
                case HiveBoostId.Supreme_04:
                case HiveBoostId.Supreme_08:
                case HiveBoostId.Supreme_11:
                case HiveBoostId.Supreme_12:
                case HiveBoostId.Supreme_14:
                case HiveBoostId.Supreme_16:
                case HiveBoostId.Supreme_18:
                case HiveBoostId.Supreme_20:
                case HiveBoostId.Supreme_23:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = temp.m_baseCalc + ((temp.m_level - 1) * temp.m_calcMul),
                        m_intVar2 = 0,
                        m_floatVar1 = 0f
                    };
                    break;
                // Percent-valued supremes use the same level formula divided by 100f, which is
                // float division. Supreme_05 at level 1 gives 3 / 100f = 0.03, and Supreme_22 at
                // level 3 gives (50 + 2 * 25) / 100f = 1.0.
                case HiveBoostId.Supreme_05:
                case HiveBoostId.Supreme_06:
                case HiveBoostId.Supreme_07:
                case HiveBoostId.Supreme_09:
                case HiveBoostId.Supreme_15:
                case HiveBoostId.Supreme_19:
                case HiveBoostId.Supreme_21:
                case HiveBoostId.Supreme_22:
                case HiveBoostId.Supreme_24:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = 0,
                        m_intVar2 = 0,
                        m_floatVar1 = (temp.m_baseCalc + ((temp.m_level - 1) * temp.m_calcMul)) / 100f
                    };
                    break;
                // Uses fixed numbers rather than m_baseCalc/m_calcMul: level 3 gives m_intVar1 =
                // max(7, 5) = 7 and m_intVar2 = 14; from level 5 on, m_intVar1 stays at 5.
                case HiveBoostId.Supreme_17:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = Mathf.Max(10 - temp.m_level, 5),
                        m_intVar2 = 17 - temp.m_level,
                        m_floatVar1 = 0f
                    };
                    break;
                // Level 2 gives m_intVar1 = max(7, 4) = 7 and m_intVar2 = 15. m_intVar1 bottoms
                // out at 4 from level 5, while m_intVar2 reaches 8 at MAX_LEVEL.
                case HiveBoostId.Supreme_10:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = Mathf.Max(9 - temp.m_level, 4),
                        m_intVar2 = 17 - temp.m_level,
                        m_floatVar1 = 0f
                    };
                    break;
                // m_intVar1 is fixed at 4; m_intVar2 falls by one per level, from 12 at level 1 to
                // 4 at level 9.
                case HiveBoostId.Supreme_13:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = 4,
                        m_intVar2 = 13 - temp.m_level,
                        m_floatVar1 = 0f
                    };
                    break;
                // Like Supreme_13 but with m_intVar1 fixed at 3.
                case HiveBoostId.Supreme_02:
                    result[i] = new HiveBoostInGame
                    {
                        m_intVar1 = 3,
                        m_intVar2 = 13 - temp.m_level,
                        m_floatVar1 = 0f
                    };
                    break;
                // Regular boosts carry no level-scaled values, so nothing is written for them.
                case HiveBoostId.Boost_01:
                case HiveBoostId.Boost_02:
                case HiveBoostId.Boost_03:
                case HiveBoostId.Boost_04:
                case HiveBoostId.Boost_05:
                case HiveBoostId.Boost_06:
                case HiveBoostId.Boost_07:
                case HiveBoostId.Boost_08:
                default:
                    break;
            }
        }
        return result;
    }

	/// <summary>
	/// Index of the first catalog entry with this id, or -1 from List.FindIndex if none matches.
	/// </summary>
	private int findIndexFromId(HiveBoostId _id)
	{
		return m_hiveBoosts.FindIndex(x => x.m_id == _id);
	}

	/// <summary>
	/// Index of the first entry with this supreme type, or -1. Every regular entry carries NONE, so
	/// NONE resolves to the first regular entry.
	/// </summary>
	private int findIndexFromSupremeAlien(SupremeScript.SUPREME_TYPE _id)
	{
		return m_hiveBoosts.FindIndex(x => x.m_sType == _id);
	}

	/// <summary>
	/// Catalog in construction order, addressed by index through the find helpers; it also holds
	/// each entry's current level.
	/// </summary>
	protected List<HiveBoostStruct> m_hiveBoosts;
	/// <summary>
	/// Draw pool; an id appears once per copy and may repeat.
	/// </summary>
	protected List<HiveBoostId> m_availableBoosts;
	/// <summary>
	/// Boosts given out by getNewSlotResult and not yet handed back through returnSlot.
	/// </summary>
	protected List<HiveBoostId> m_selectedBoosts;
    /// <summary>
    /// Upper bound for every supreme level, applied in initBoosts and addNewAlien and checked by
    /// the next-level preview.
    /// </summary>
    private const int MAX_LEVEL = 9;
	/// <summary>
	/// Shared instance, set once by createInstance.
	/// </summary>
	protected static BoostSystem m_instance = null;
}
