// Draws values at random without replacement; once every value is drawn the bag refills.
using System.Collections.Generic;

public class ShuffleBag<T>
{
	private List<T> _items = new List<T>();
	private int _left;

	public void Add(T value, int count)
	{
		for (int i = 0; i < count; i++)
		{
			_items.Add(value);
		}
		_left = _items.Count;
	}

	public T Next()
	{
		if (_left <= 0)
		{
			_left = _items.Count;
		}
		_left--;
		int pick = NMRandom.Int(_left + 1);
		T value = _items[pick];
		_items[pick] = _items[_left];
		_items[_left] = value;
		return value;
	}

	public void Clear()
	{
		_items.Clear();
		_left = 0;
	}

	public int Size()
	{
		return _items.Count;
	}
}
