/*
 * Checks helpers that need no scene: the md5 that guards shop entries and saved text, the mapping
 * between tile indices and board positions, and which tile types count as alike when matching.
 */
using UnityEngine;
using Xunit;
using CELL = TileScript.CELL_TYPE;

public class DataTypesTests
{
	// integrity: saves and shop entries carry an md5 of their text
	[Fact]
	public void md5CheckFailsOnceTheTextChanges()
	{
		ShopEntry entry = new ShopEntry { m_shopId = ShopId.ITEM_MAGNET, m_itemName = "Magnet", m_itemId = ItemID.GOLD, m_itemAmount = 10 };
		entry.setIdentifier("com.evmevan.magnet");
		Assert.True(entry.verifyIdentifier());
		// A change to m_itemAmount, which the identifier covers, makes the check fail.
		entry.m_itemAmount = 1000;
		Assert.False(entry.verifyIdentifier());

		string saved = "GOLD:120,FRUIT:3;";
		string hash = Util.getMd5Hash(saved);
		// The hash is pinned to the exact string, so any change in how the text is hashed or
		// formatted fails here.
		Assert.Equal("4b3cdfbd63dda5727cca33ed3d6a6ec7", hash);
		Assert.True(Util.verifyMd5Hash(saved, hash));
		Assert.False(Util.verifyMd5Hash("GOLD:9120,FRUIT:3;", hash));
	}

	// board geometry: a point inside a drawn tile gives that tile back
	[Fact]
	public void aPointOnTheBoardGivesTheTileDrawnThere()
	{
		for (int y = 0; y < GlobalDefination.BOARD_SIZE; ++y)
		{
			for (int x = 0; x < GlobalDefination.BOARD_SIZE; ++x)
			{
				Vector3 centre = Util.getTilePosAt(x, y, 45f);
				Assert.Equal(45f, centre.z);
				// Tile centres are 46 apart, so 22 either side of a centre stays in the same tile;
				// row 1 lies 46 lower in y than row 0.
				Assert.Equal(x, Util.getTileXByMousePos(centre.x + 22f));
				Assert.Equal(x, Util.getTileXByMousePos(centre.x - 22f));
				Assert.Equal(y, Util.getTileYByMousePos(centre.y + 22f));
				Assert.Equal(y, Util.getTileYByMousePos(centre.y - 22f));
			}
		}
		Assert.Equal(46f, Util.getTilePosAt(1, 0, 0).x - Util.getTilePosAt(0, 0, 0).x);
		Assert.Equal(-46f, Util.getTilePosAt(0, 1, 0).y - Util.getTilePosAt(0, 0, 0).y);

		Vector3 corner = Util.getTilePosAt(new Pos(0, 0), 0);
		// 30 from the corner tile's centre is past its half width of 23, so the point maps to a
		// Pos off the board.
		Assert.True(Util.arePosOutOfBox(new Pos(Util.getTileXByMousePos(corner.x - 30f), Util.getTileYByMousePos(corner.y))));
		Assert.True(Util.arePosOutOfBox(new Pos(Util.getTileXByMousePos(corner.x), Util.getTileYByMousePos(corner.y + 30f))));
	}

	// matching: bugs facing any way are one kind
	[Fact]
	public void bugsOfAnyDirectionAreAlikeButAlienAndFruitAreNot()
	{
		Assert.True(Util.areTileTypeSame(CELL.BUG_DAY_UP, CELL.BUG_DAY_LEFT));
		Assert.True(Util.areTileTypeSame(CELL.BUG_DAY_IDLE, CELL.BUG_DAY_RIGHT));
		Assert.True(Util.areTileTypeSame(CELL.ALIEN_03, CELL.ALIEN_03));
		Assert.False(Util.areTileTypeSame(CELL.ALIEN_01, CELL.FRUIT_01));
		Assert.False(Util.areTileTypeSame(CELL.ALIEN_01, CELL.ALIEN_02));
		// A frozen bug is not alike a bug facing up, so freezing takes a bug out of its kind for
		// matching.
		Assert.False(Util.areTileTypeSame(CELL.BUG_DAY_UP, CELL.BUG_DAY_FROZE));
	}
}
