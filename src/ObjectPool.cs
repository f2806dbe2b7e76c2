// Keeps made objects for reuse: GetObject hands out a free one (making one when none is free), PutObject takes it back.
using System;
using System.Collections.Generic;

public class ObjectPool<T>
{
	private Func<T> _factory;
	private Stack<T> _free = new Stack<T>();

	// The objects handed out and not yet put back.
	public List<T> objects = new List<T>();

	public ObjectPool(Func<T> factory, int initialCount = 0)
	{
		_factory = factory;
		for (int i = 0; i < initialCount; i++)
		{
			_free.Push(factory());
		}
	}

	public T GetObject()
	{
		T obj = _free.Count > 0 ? _free.Pop() : _factory();
		objects.Add(obj);
		return obj;
	}

	public void PutObject(T obj)
	{
		if (objects.Remove(obj))
		{
			_free.Push(obj);
		}
	}
}
