/*
 * Holds one table of unit codes per group, where a group is a 4096-wide range of ushort codes and
 * its table sits at index code / 4096. The single instance is created on first use through the
 * nested holder and registers five tables with base codes 4096, 8192, 12288, 16384 and 20480, so
 * list slots 1 to 5 are filled and slot 0 stays null. A conversion picks the table from a unit's
 * group, then applies the Forward transform of the unit converted from and the Inverse transform
 * of the unit converted to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class UnitRegistry
{
	/// <summary>
	/// The index is the group number; EnsureCapacity pads gaps with null, so a group without a
	/// registered table reads as null.
	/// </summary>
	private List<CellCollection> tables = new List<CellCollection>();

	/// <summary>
	/// The constructor is private, so GetInstance is the only way to reach the registry, and every
	/// table exists once construction ends.
	/// </summary>
	private UnitRegistry()
	{
		this.RegisterAll();
	}

	private void EnsureCapacity(int count)
	{
		// Appends nulls until Count reaches count; when the list is already that long, nothing
		// happens.
		for (int i = this.tables.Count; i < count; i++)
		{
			this.tables.Add(null);
		}
	}

	private int GetGroupIndex(ushort unit)
	{
		// Integer division: codes 4096 to 8191 give 1 and 20484 gives 5, while codes below 4096
		// give 0, the slot that is never filled.
		return (int)unit / 4096;
	}

	private void RegisterLengthUnits(CellCollection table)
	{
		// The table is registered under the group of its base code before any cell is set.
		this.RegisterTable(table);
		// Each cell takes a unit code, two resolved strings and a factor. The group's base code
		// 4096 gets factor 1.0, and every code here lies in 4096..4126, so all of them share group
		// 1.
		table.SetCell(4096, StringResolver.Resolve(-605687949), StringResolver.Resolve(-605687941), 1.0);
		table.SetCell(4097, StringResolver.Resolve(-605687954), StringResolver.Resolve(-605688043), 0.01);
		table.SetCell(4098, StringResolver.Resolve(-605688061), StringResolver.Resolve(-605688054), 1000.0);
		table.SetCell(4099, StringResolver.Resolve(-605688007), StringResolver.Resolve(-605688032), 0.0254);
		table.SetCell(4100, StringResolver.Resolve(-605687597), StringResolver.Resolve(-605687590), 0.30479999999999996);
		table.SetCell(4102, StringResolver.Resolve(-605687601), StringResolver.Resolve(-605687562), 0.9143999999999999);
		table.SetCell(4101, StringResolver.Resolve(-605687558), StringResolver.Resolve(-605687583), 1609.3439999999998);
		table.SetCell(4103, StringResolver.Resolve(-605687659), StringResolver.Resolve(-605687652), 0.001);
		table.SetCell(4104, StringResolver.Resolve(-605687670), StringResolver.Resolve(-605687631), 0.1);
		table.SetCell(4105, StringResolver.Resolve(-605687648), StringResolver.Resolve(-605687722), 10.0);
		table.SetCell(4106, StringResolver.Resolve(-605687739), StringResolver.Resolve(-605687732), 100.0);
		table.SetCell(4107, StringResolver.Resolve(-605687686), StringResolver.Resolve(-605687711), 1000000.0);
		table.SetCell(4112, StringResolver.Resolve(-605687792), StringResolver.Resolve(-605687801), 1000000000.0);
		table.SetCell(4113, StringResolver.Resolve(-605687754), StringResolver.Resolve(-605687748), 1852.0);
		table.SetCell(4108, StringResolver.Resolve(-605687337), StringResolver.Resolve(-605687330), 1E-12);
		table.SetCell(4109, StringResolver.Resolve(-605687349), StringResolver.Resolve(-605687309), 1E-10);
		table.SetCell(4110, StringResolver.Resolve(-605687325), StringResolver.Resolve(-605687318), 1E-09);
		table.SetCell(4111, StringResolver.Resolve(-605687417), StringResolver.Resolve(-605687409), 1E-06);
		table.SetCell(4114, StringResolver.Resolve(-605687375), StringResolver.Resolve(-605687368), 149598000000.0);
		table.SetCell(4115, StringResolver.Resolve(-605687457), StringResolver.Resolve(-605687482), 9460528404879358.0);
		table.SetCell(4116, StringResolver.Resolve(-605687436), StringResolver.Resolve(-605687429), 30856802484953068.0);
		table.SetCell(4117, StringResolver.Resolve(-605687443), StringResolver.Resolve(-605687535), 0.4572);
		table.SetCell(4118, StringResolver.Resolve(-605687548), StringResolver.Resolve(-605687543), 1.8287999999999998);
		table.SetCell(4119, StringResolver.Resolve(-605687493), StringResolver.Resolve(-605687519), 201.16799999999998);
		table.SetCell(4120, StringResolver.Resolve(-605687086), StringResolver.Resolve(-605687097), 0.1016);
		table.SetCell(4121, StringResolver.Resolve(-605687093), StringResolver.Resolve(-605687056), 0.762);
		table.SetCell(4122, StringResolver.Resolve(-605687068), StringResolver.Resolve(-605687062), 5.0291999999999994);
		table.SetCell(4123, StringResolver.Resolve(-605687137), StringResolver.Resolve(-605687165), 20.116799999999998);
		table.SetCell(4124, StringResolver.Resolve(-605687114), StringResolver.Resolve(-605687109), 0.20116799999999999);
		table.SetCell(4125, StringResolver.Resolve(-605687436), StringResolver.Resolve(-605687121), 0.0042175176);
		table.SetCell(4126, StringResolver.Resolve(-605687213), StringResolver.Resolve(-605687206), 0.0003514598);
	}

	private void RegisterAreaUnits(CellCollection table)
	{
		this.RegisterTable(table);
		// Same layout for group 2: base code 8192 with factor 1.0 and other codes from 8193 to
		// 8207.
		table.SetCell(8192, StringResolver.Resolve(-605687219), StringResolver.Resolve(-605687180), 1.0);
		table.SetCell(8193, StringResolver.Resolve(-605687200), StringResolver.Resolve(-605687274), 0.0001);
		table.SetCell(8195, StringResolver.Resolve(-605687283), StringResolver.Resolve(-605687245), 0.00064516);
		table.SetCell(8196, StringResolver.Resolve(-605687249), StringResolver.Resolve(-605686827), 0.09290303999999998);
		table.SetCell(8198, StringResolver.Resolve(-605686845), StringResolver.Resolve(-605686839), 0.8361273599999998);
		table.SetCell(8199, StringResolver.Resolve(-605686810), StringResolver.Resolve(-605686804), 1E-06);
		table.SetCell(8194, StringResolver.Resolve(-605686909), StringResolver.Resolve(-605686903), 1000000.0);
		table.SetCell(8200, StringResolver.Resolve(-605686879), StringResolver.Resolve(-605686953), 0.01);
		table.SetCell(8201, StringResolver.Resolve(-605686961), StringResolver.Resolve(-605686924), 100.0);
		table.SetCell(8202, StringResolver.Resolve(-605686932), StringResolver.Resolve(-605687022), 10000.0);
		table.SetCell(8197, StringResolver.Resolve(-605687031), StringResolver.Resolve(-605686977), 2589988.1103359996);
		table.SetCell(8203, StringResolver.Resolve(-605686996), StringResolver.Resolve(-605686575), 4046.856422399999);
		table.SetCell(8204, StringResolver.Resolve(-605686587), StringResolver.Resolve(-605686580), 1.0);
		table.SetCell(8205, StringResolver.Resolve(-605686531), StringResolver.Resolve(-605686555), 100.0);
		table.SetCell(8206, StringResolver.Resolve(-605686550), StringResolver.Resolve(-605686639), 10000.0);
		table.SetCell(8207, StringResolver.Resolve(-605687068), StringResolver.Resolve(-605686654), 25.292852639999996);
	}

	private void RegisterVolumeUnits(CellCollection table)
	{
		this.RegisterTable(table);
		// Group 3: base code 12288 with factor 1.0 and further codes up to 12335.
		table.SetCell(12288, StringResolver.Resolve(-605686608), StringResolver.Resolve(-605686617), 1.0);
		table.SetCell(12289, StringResolver.Resolve(-605686700), StringResolver.Resolve(-605686694), 1E-06);
		table.SetCell(12292, StringResolver.Resolve(-605686670), StringResolver.Resolve(-605686664), 1.6387064E-05);
		table.SetCell(12293, StringResolver.Resolve(-605686763), StringResolver.Resolve(-605686757), 0.02831684659199999);
		table.SetCell(12296, StringResolver.Resolve(-605686774), StringResolver.Resolve(-605686736), 1E-09);
		table.SetCell(12297, StringResolver.Resolve(-605686744), StringResolver.Resolve(-605686306), 0.001);
		table.SetCell(12298, StringResolver.Resolve(-605686281), StringResolver.Resolve(-605686276), 1000.0);
		table.SetCell(12299, StringResolver.Resolve(-605686379), StringResolver.Resolve(-605686373), 1000000.0);
		table.SetCell(12290, StringResolver.Resolve(-605686349), StringResolver.Resolve(-605686343), 1000000000.0);
		table.SetCell(12294, StringResolver.Resolve(-605686446), StringResolver.Resolve(-605686440), 0.7645548579839997);
		table.SetCell(12295, StringResolver.Resolve(-605686410), StringResolver.Resolve(-605686404), 4168181825.4405785);
		table.SetCell(12300, StringResolver.Resolve(-605686422), StringResolver.Resolve(-605686511), 1E-06);
		table.SetCell(12301, StringResolver.Resolve(-605686513), StringResolver.Resolve(-605686474), 1E-05);
		table.SetCell(12302, StringResolver.Resolve(-605686492), StringResolver.Resolve(-605686485), 0.0001);
		table.SetCell(12291, StringResolver.Resolve(-605686054), StringResolver.Resolve(-605686078), 0.001);
		table.SetCell(12303, StringResolver.Resolve(-605686027), StringResolver.Resolve(-605686021), 0.01);
		table.SetCell(12304, StringResolver.Resolve(-605686038), StringResolver.Resolve(-605686127), 0.1);
		table.SetCell(12305, StringResolver.Resolve(-605686129), StringResolver.Resolve(-605686090), 1.0);
		table.SetCell(12306, StringResolver.Resolve(-605686107), StringResolver.Resolve(-605686103), 1233.4818375475195);
		table.SetCell(12307, StringResolver.Resolve(-605686183), StringResolver.Resolve(-605686195), 102.79015312895997);
		table.SetCell(12308, StringResolver.Resolve(-605686149), StringResolver.Resolve(-605686174), 3.6245563637759988);
		table.SetCell(12309, StringResolver.Resolve(-605686250), StringResolver.Resolve(-605686246), 0.45306954547199985);
		table.SetCell(12310, StringResolver.Resolve(-605686262), StringResolver.Resolve(-605686224), 0.1);
		table.SetCell(12311, StringResolver.Resolve(-605686225), StringResolver.Resolve(-605685802), 1.0);
		table.SetCell(12312, StringResolver.Resolve(-605685799), StringResolver.Resolve(-605685810), 10.0);
		table.SetCell(12313, StringResolver.Resolve(-605685763), StringResolver.Resolve(-605685792), 0.0037854117839999997);
		table.SetCell(12314, StringResolver.Resolve(-605685860), StringResolver.Resolve(-605685888), 0.0009463529459999999);
		table.SetCell(12315, StringResolver.Resolve(-605685827), StringResolver.Resolve(-605685855), 0.00047317647299999996);
		table.SetCell(12316, StringResolver.Resolve(-605685921), StringResolver.Resolve(-605685945), 0.00023658823649999998);
		table.SetCell(12317, StringResolver.Resolve(-605685898), StringResolver.Resolve(-605685891), 0.00011829411824999999);
		table.SetCell(12318, StringResolver.Resolve(-605685909), StringResolver.Resolve(-605685998), 2.9573529562499998E-05);
		table.SetCell(12319, StringResolver.Resolve(-605686001), StringResolver.Resolve(-605685964), 1.4786764781249999E-05);
		table.SetCell(12320, StringResolver.Resolve(-605685972), StringResolver.Resolve(-605685550), 4.92892159375E-06);
		table.SetCell(12321, StringResolver.Resolve(-605685556), StringResolver.Resolve(-605685518), 0.00440488377086);
		table.SetCell(12322, StringResolver.Resolve(-605685536), StringResolver.Resolve(-605685609), 0.001101220942715);
		table.SetCell(12323, StringResolver.Resolve(-605687213), StringResolver.Resolve(-605685626), 0.0005506104713575);
		table.SetCell(12324, StringResolver.Resolve(-605685578), StringResolver.Resolve(-605685571), 0.00880976754172);
		table.SetCell(12325, StringResolver.Resolve(-605685587), StringResolver.Resolve(-605685676), 0.01761953508344);
		table.SetCell(12326, StringResolver.Resolve(-605685694), StringResolver.Resolve(-605685687), 0.03523907016688);
		table.SetCell(12327, StringResolver.Resolve(-605685657), StringResolver.Resolve(-605685654), 0.00454609);
		table.SetCell(12328, StringResolver.Resolve(-605685735), StringResolver.Resolve(-605685745), 0.002273045);
		table.SetCell(12329, StringResolver.Resolve(-605685698), StringResolver.Resolve(-605685726), 0.0011365225);
		table.SetCell(12330, StringResolver.Resolve(-605685294), StringResolver.Resolve(-605685306), 0.00056826125);
		table.SetCell(12331, StringResolver.Resolve(-605685257), StringResolver.Resolve(-605685253), 0.0001420653125);
		table.SetCell(12332, StringResolver.Resolve(-605685268), StringResolver.Resolve(-605685360), 2.84130625E-05);
		table.SetCell(12333, StringResolver.Resolve(-605685376), StringResolver.Resolve(-605685324), 0.00909218);
		table.SetCell(12334, StringResolver.Resolve(-605685339), StringResolver.Resolve(-605685335), 0.01818436);
		table.SetCell(12335, StringResolver.Resolve(-605685416), StringResolver.Resolve(-605685428), 0.03636872);
	}

	private void RegisterMassUnits(CellCollection table)
	{
		this.RegisterTable(table);
		// Group 4: base code 16384 with factor 1.0 and further codes up to 16399.
		table.SetCell(16384, StringResolver.Resolve(-605685381), StringResolver.Resolve(-605685405), 1.0);
		table.SetCell(16385, StringResolver.Resolve(-605685481), StringResolver.Resolve(-605685474), 1E-09);
		table.SetCell(16386, StringResolver.Resolve(-605685490), StringResolver.Resolve(-605685453), 1E-06);
		table.SetCell(16387, StringResolver.Resolve(-605685470), StringResolver.Resolve(-605685463), 0.001);
		table.SetCell(16388, StringResolver.Resolve(-605685032), StringResolver.Resolve(-605685041), 0.01);
		table.SetCell(16389, StringResolver.Resolve(-605684994), StringResolver.Resolve(-605685019), 0.1);
		table.SetCell(16390, StringResolver.Resolve(-605685099), StringResolver.Resolve(-605685093), 10.0);
		table.SetCell(16391, StringResolver.Resolve(-605685109), StringResolver.Resolve(-605685070), 100.0);
		table.SetCell(16392, StringResolver.Resolve(-605685087), StringResolver.Resolve(-605685080), 1000.0);
		table.SetCell(16393, StringResolver.Resolve(-605685160), StringResolver.Resolve(-605685184), 1000000.0);
		table.SetCell(16394, StringResolver.Resolve(-605685122), StringResolver.Resolve(-605685147), 1.7718451953125);
		table.SetCell(16395, StringResolver.Resolve(-605685143), StringResolver.Resolve(-605685232), 0.06479891);
		table.SetCell(16396, StringResolver.Resolve(-605685245), StringResolver.Resolve(-605685193), 1016046.9088000001);
		table.SetCell(16397, StringResolver.Resolve(-605685209), StringResolver.Resolve(-605685205), 907184.74);
		table.SetCell(16398, StringResolver.Resolve(-605685909), StringResolver.Resolve(-605684784), 28.349523125);
		table.SetCell(16399, StringResolver.Resolve(-605684797), StringResolver.Resolve(-605684790), 453.59237);
	}

	private void RegisterTemperatureUnits(CellCollection table)
	{
		this.RegisterTable(table);
		// Group 5: only the base code 20480 gets a plain factor, and the next four codes receive
		// transform objects through SetItem instead.
		table.SetCell(20480, StringResolver.Resolve(-605684739), StringResolver.Resolve(-605684764), 1.0);
		table.SetItem(20481, new FahrenheitCelsiusConverter());
		table.SetItem(20482, new KelvinTransform());
		table.SetItem(20483, new RankineCelsiusConverter());
		table.SetItem(20484, new JustTuning());
	}

	private void RegisterAll()
	{
		// Each table is created with its group's base code, which RegisterTable divides by 4096 to
		// find its slot; afterwards the list holds six entries.
		this.RegisterLengthUnits(new CellCollection(4096));
		this.RegisterAreaUnits(new CellCollection(8192));
		this.RegisterVolumeUnits(new CellCollection(12288));
		this.RegisterMassUnits(new CellCollection(16384));
		this.RegisterTemperatureUnits(new CellCollection(20480));
	}

	public static UnitRegistry GetInstance()
	{
		// The holder's static constructor runs once, before first access, so the first call to
		// GetInstance builds the registry and all its tables.
		return UnitRegistry.InstanceHolder.Singleton;
	}

	public double ConvertValue(double value, ushort fromUnit, ushort toUnit)
	{
		// Equal codes return the value unchanged without any table lookup.
		if (fromUnit == toUnit)
		{
			return value;
		}
		// The table is chosen by the unit converted to, and the source code is looked up in that
		// same table, so both codes must belong to one group. Converting from 4099 to 4096 uses
		// group 1 and returns cell 4096's Inverse applied to cell 4099's Forward of the value.
		int index = this.GetGroupIndex(toUnit);
		CellCollection table = this.tables[index];
		Transform source = table.GetItem(fromUnit);
		Transform target = table.GetItem(toUnit);
		return target.Inverse(source.Forward(value));
	}

	public double ToBaseUnit(double value, ushort unit)
	{
		int index = this.GetGroupIndex(unit);
		CellCollection table = this.tables[index];
		// Applies only the Forward step of the unit's transform.
		Transform transform = table.GetItem(unit);
		return transform.Forward(value);
	}

	public double FromBaseUnit(double value, ushort unit)
	{
		int index = this.GetGroupIndex(unit);
		CellCollection table = this.tables[index];
		// Applies only the Inverse step, the counterpart of ToBaseUnit.
		Transform transform = table.GetItem(unit);
		return transform.Inverse(value);
	}

	public void RegisterTable(CellCollection table)
	{
		int num = this.GetGroupIndex(table.BaseIndex());
		// Grows the list only when the slot does not exist yet, and replaces any table already in
		// that slot.
		if (this.tables.Count <= num)
		{
			this.EnsureCapacity(num + 1);
		}
		this.tables[num] = table;
	}

	public CellCollection GetTable(ushort unit)
	{
		// Returns null for a group without a table; a code of 24576 or above indexes past the
		// list, and List<T> throws ArgumentOutOfRangeException.
		int index = this.GetGroupIndex(unit);
		return this.tables[index];
	}

	private sealed class InstanceHolder
	{
		/// <summary>
		/// Assigned only in the static constructor and read-only after the holder's type
		/// initialization.
		/// </summary>
		internal static readonly UnitRegistry Singleton;

		static InstanceHolder()
		{
			UnitRegistry.InstanceHolder.Singleton = new UnitRegistry();
		}
	}
}
