/// <summary>
/// Collects distinct absolute values and finds the smallest GCD among them. Returns 1 as soon as
/// that is reached. Values 12, 18 and 8 give pairwise GCDs 6, 4 and 2, so the result is 2. With
/// fewer than two values it returns int.MaxValue.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class MinimumGcdFinder
{
	public MinimumGcdFinder()
	{
	}

	private bool IsNew(int n, IndexCollection cs)
	{
		for (int i = 0; i < cs.GetCount(); i++)
		{
			if (cs[i] == n)
			{
				return false;
			}
		}
		return true;
	}

	public void AddValue(int n)
	{
		if (n < 0)
		{
			n = -n;
		}
		if (this.IsNew(n, this.values))
		{
			this.values.Add(n);
		}
	}

	public void AddDifference(int n)
	{
		if (this.IsNew(n, this.differences))
		{
			this.differences.Add(n);
		}
	}

	public int FindMinimumGcd()
	{
		int num = int.MaxValue;
		// Only GCDs that lower the running minimum are kept. The second pass then tries each value
		// against these recorded divisors.
		this.differences.Clear();
		for (int i = 0; i < this.values.GetCount(); i++)
		{
			for (int j = i + 1; j < this.values.GetCount(); j++)
			{
				int num2 = MathTools.GreatestCommonDivisor(this.values[i], this.values[j]);
				if (num2 < num)
				{
					this.AddDifference(num2);
					num = num2;
				}
				if (num == 1)
				{
					return 1;
				}
			}
		}
		for (int k = 0; k < this.values.GetCount(); k++)
		{
			for (int l = 0; l < this.differences.GetCount(); l++)
			{
				int num3 = MathTools.GreatestCommonDivisor(this.values[k], this.differences[l]);
				if (num3 < num)
				{
					num = num3;
				}
				if (num == 1)
				{
					return 1;
				}
			}
		}
		return num;
	}

	private IndexCollection values = new IndexCollection();

	private IndexCollection differences = new IndexCollection();
}
