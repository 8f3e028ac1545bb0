// The rules the jobs rest on: GlobalData's tables, exNumber's digit layout, the gauge UVs and
// the hill mesh grid.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks rules without playing a scene: GlobalData's HP, prices and event windows, the digit
/// sprites exNumber lays out, the UVs a gauge crops and the grid HillMaker builds. xUnit creates a
/// new instance for each Fact, so the harness restarts before every test.
/// </summary>
public class CoreRulesTests
{
	public CoreRulesTests() { Harness.Start(); }

	[Fact]
	public void HpAndUpgradePriceFollowTheLevel()
	{
		Assert.Equal(84, GlobalData.GetAnimalHP(1, 5));
		Assert.Equal(60, GlobalData.GetAnimalHP(0, 1));
		Assert.Equal(3000, GlobalData.GetCharacterUpgradePrice(2, 3));
		Assert.Equal(12000, GlobalData.GetCharacterUpgradePrice(7, 4));
	}

	[Fact]
	public void BoostPricesDiscountFiveAndTenAndRefuseOtherCounts()
	{
		// Against 300 for one, five cost 1350 (90% of 1500) and ten cost 2400 (80% of 3000); a
		// count of 2 gives -1.
		Assert.Equal(300, GlobalData.GetBoostPrice(0, 1));
		Assert.Equal(1350, GlobalData.GetBoostPrice(0, 5));
		Assert.Equal(2400, GlobalData.GetBoostPrice(0, 10));
		Assert.Equal(450, GlobalData.GetBoostPrice(1, 5));
		Assert.Equal(-1, GlobalData.GetBoostPrice(0, 2));
	}

	[Fact]
	public void CashPricesFollowTheLanguage()
	{
		// The price methods read the language set globally through Application, so each check
		// depends on the assignment just above it.
		Application.systemLanguage = SystemLanguage.Korean;
		Assert.Equal("￦3,300", GlobalData.GetAnimalCashPrice(2));
		Assert.Equal("￦9,900", GlobalData.GetGoldPurchasePrice(2));
		Application.systemLanguage = SystemLanguage.Japanese;
		Assert.Equal("￥300", GlobalData.GetStarterPackPrice());
		Application.systemLanguage = SystemLanguage.Chinese;
		Assert.Equal("＄1.00", GlobalData.GetAnimalCashPrice(1));
		Assert.Equal("zh_rtw", GlobalData.GetLocalCode());
	}

	[Fact]
	public void EventWindowIncludesItsStartAndExcludesItsEnd()
	{
		DateTime now = DateTime.Now;
		Assert.True(GlobalData.CheckEventTime(now.AddHours(-1), now.AddHours(1)));
		Assert.False(GlobalData.CheckEventTime(now.AddHours(1), now.AddHours(2)));
		Assert.False(GlobalData.CheckEventTime(now.AddHours(-2), now.AddSeconds(-1)));
	}

	static exNumber Number(bool comma, exPlane.Anchor align)
	{
		exNumber n = Build.Number("n", null, 0, 0, Build.Digits("num", 20, 30), "num", comma, align);
		n.offset = 2;
		return n;
	}

	[Fact]
	public void NumberLaysDigitsAndCommasLeftToRight()
	{
		exNumber n = Number(true, exPlane.Anchor.BotLeft);
		n.SetNum(1234567);
		exSprite[] shown = n.GetComponentsInChildren<exSprite>();
		Assert.Equal(9, shown.Length);
		Assert.Equal(new[] { "num1", "num10", "num2", "num3", "num4", "num10", "num5", "num6", "num7" },
			Array.ConvertAll(shown, s => s.GetCurrentElement().name));
		// Seven digits and two commas make the nine sprites; the expected x is eight steps of 18,
		// the 20-pixel digit less the offset of 2.
		Assert.Equal(18 * 8, shown[8].transform.localPosition.x);
		Assert.Equal(13, n.transform.childCount);
	}

	[Fact]
	public void NumberRightAlignedStartsFromItsLastDigit()
	{
		exNumber n = Number(false, exPlane.Anchor.BotRight);
		// The earlier negative value must leave nothing shown; right-aligned, 407 comes out as 7,
		// 0, 4, and the third sprite lies two steps to the left, at -36.
		n.SetNum(-5);
		n.SetNum(407);
		exSprite[] shown = n.GetComponentsInChildren<exSprite>();
		Assert.Equal(new[] { "num7", "num0", "num4" }, Array.ConvertAll(shown, s => s.GetCurrentElement().name));
		Assert.Equal(-36, shown[2].transform.localPosition.x);
	}

	[Fact]
	public void GaugeCropsTheRightEdgeUvs()
	{
		exAtlas atlas = Build.Atlas("a", 100, 20, "bar");
		atlas.elements[0].coords = new Rect(0.2f, 0.1f, 0.5f, 0.25f);
		exSprite bar = Build.Sprite("bar", null, atlas, "bar");
		exSpriteUtil.DrawGuage(bar, 40);
		Vector2[] uv = bar.GetComponent<MeshFilter>().mesh.uv;
		// The element spans u 0.2 to 0.7, so keeping 40% moves the right-edge UVs (vertices 1 and
		// 3 of the quad) to 0.2 + 0.5 × 0.4 = 0.4, while the top v stays at 0.1 + 0.25 = 0.35.
		Assert.Equal(0.4f, bar.transform.localScale.x, 4);
		Assert.Equal(0.2f, uv[0].x, 4);
		Assert.Equal(0.4f, uv[1].x, 4);
		Assert.Equal(0.4f, uv[3].x, 4);
		Assert.Equal(0.35f, uv[1].y, 4);
	}

	[Fact]
	public void PlaneMeshIsAGridWithAHillOnRowOne()
	{
		Mesh mesh = HillMaker.CreatePlaneMesh("hill", 3, 2, 30, 20, true);
		Vector3[] v = mesh.vertices;
		// A 3 by 2 grid has 4 × 3 vertices and 3 × 2 quads of two triangles, so 36 indices; rows
		// are 4 apart, which puts vertex 7 at row 1, column 3, with UV (3/3, 1/2).
		Assert.Equal(12, v.Length);
		Assert.Equal(new[] { 0, 4, 1, 4, 5, 1 }, mesh.triangles[0..6]);
		Assert.Equal(36, mesh.triangles.Length);
		Assert.Equal(new Vector3(-10, -35, 0), v[0]);
		Assert.Equal(-10 + 1 + Mathf.Sin(15 * Mathf.Deg2Rad) * 5, v[4].y, 4);
		Assert.Equal(new Vector2(1, 0.5f), mesh.uv[7]);

		Mesh flat = HillMaker.CreatePlaneMesh("flat", 0, 1, 10, 10, false);
		Assert.Equal(4, flat.vertices.Length);
		Assert.Equal(new Vector3(-5, 0, -5), flat.vertices[0]);
		Assert.Equal(new Vector3(0, 0, 0), flat.vertices[3]);

		// Past eleven steps of twelve vertices the spacing keeps the last step's.
		Mesh wide = HillMaker.CreatePlaneMesh("wide", 254, 1, 10, 10, true);
		Assert.Equal(255 * 2, wide.vertices.Length);
		Assert.Equal(-5 + 255 * 5, wide.vertices[254].x);
	}
}
