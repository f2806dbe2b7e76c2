/*
 * Two thin wrappers over System.Random with the same set of calls. NMRandom exposes them
 * statically on one generator created when the class is first used. NMSeededRandom keeps its own
 * generator, so building it with a fixed seed replays the same sequence.
 */
using System;
using UnityEngine;

/**
 * Random number generator wrapper class.
 * All static calls share a single random source.
 */
public class NMRandom
{
	private static System.Random _randomSource = new System.Random();
	
	public NMRandom()
	{}
	
	public static float Float()
	{
		return (float)_randomSource.NextDouble();
	}
	
	public static double Double()
	{
		return _randomSource.NextDouble();
	}
	
	public static float Float(float max)
	{
		// NextDouble lies in [0,1), so the result lies in [0, max).
		return (float)_randomSource.NextDouble() * max;
	}
	
	public static int Int()
	{
		return _randomSource.Next();
	}
	
	public static int Int(int max)
	{
		// Lies in [0, max) for positive max, and max 0 throws DivideByZeroException.
		return _randomSource.Next() % max;
	}
	
	public static float Range(float low, float high)
	{
		return low + (high - low) * (float)_randomSource.NextDouble();
	}

	public static int Range(int low, int high)
	{
		// high is exclusive: Range(3, 6) yields 3, 4 or 5.
		return low + (_randomSource.Next() % (high - low));
	}
	
	public static float Neg()
	{
		return Range(-1f, 1f);
	}
	
	public static float PlusMin()
	{
		// Returns −1 or 1 at random, e.g. for flipping a direction.
		return Range(-1f, 1f) < 0 ? -1 : 1;
	}
}

/**
 * A seeded random number generator wrapper class.
 * This class maintains the seed.
 */
public class NMSeededRandom
{
	private System.Random _randomSource;
	
	public NMSeededRandom()
	{
		_randomSource = new System.Random();
	}

	public NMSeededRandom(int seed)
	{
		// The same seed gives the same sequence of results from every method below.
		_randomSource = new System.Random(seed);
	}

	public float Float()
	{
		return (float)_randomSource.NextDouble();
	}
	
	public double Double()
	{
		return _randomSource.NextDouble();
	}
	
	public float Float(float max)
	{
		return (float)_randomSource.NextDouble() * max;
	}
	
	public int Int()
	{
		return _randomSource.Next();
	}
	
	public int Int(int max)
	{
		return _randomSource.Next() % max;
	}
	
	public float Range(float low, float high)
	{
		return low + (high - low) * (float)_randomSource.NextDouble();
	}
	
	public int Range(int low, int high)
	{
		return low + (_randomSource.Next() % (high - low));
	}
	
	public float Neg()
	{
		return Range(-1f, 1f);
	}
	
	public float PlusMin()
	{
		return Range(-1f, 1f) < 0 ? -1 : 1;
	}
}
