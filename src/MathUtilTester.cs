/*
 * Runs a fixed series of checks on MathsUtility's least common multiple and greatest common
 * divisor when the component starts, and stops at the first wrong answer by throwing an exception
 * that carries the test number and the value returned.
 */
using UnityEngine;
using System;

public class MathUtilTester : MonoBehaviour 
{
	void Start ()
	{
		Debug.Log("=== STARTING TESTS ===");

		// testCount is raised before each check, so a failure reports that check's 1-based number;
		// a wrong result for GCD(54, 24) reports test 4.
		int testCount = 0;
		int ans;

		testCount++;
		ans = MathsUtility.LeastCommonMultiple(21, 6);
		if(ans != 42)
			throw GenerateException(testCount, ans);

		testCount++;
		ans = MathsUtility.LeastCommonMultiple(1, 3);
		if(ans != 3)
			throw GenerateException(testCount, ans);

		testCount++;
		ans = MathsUtility.LeastCommonMultiple(3, 5);
		if(ans != 15)
			throw GenerateException(testCount, ans);

		testCount++;
		ans = MathsUtility.GreatestCommonDivisor(54, 24);
		if(ans != 6)
			throw GenerateException(testCount, ans);

		testCount++;
		ans = MathsUtility.GreatestCommonDivisor(9, 3);
		if(ans != 3)
			throw GenerateException(testCount, ans);

		testCount++;
		ans = MathsUtility.GreatestCommonDivisor(9, 2);
		if(ans != 1)
			throw GenerateException(testCount, ans);

		Debug.Log("=== ALL TESTS PASSED! ===");

		testCount++;
		// The expected 63 is lcm(lcm(3, 9), 21) = lcm(9, 21).
		ans = MathsUtility.LeastCommonMultiple(new int[]{ 3, 9, 21 });
		if(ans != 63)
			throw GenerateException(testCount, ans);
	}

	Exception GenerateException(int testNo, int givenAns)
	{
		return new Exception("Failed Test: " +testNo+ ", Answer Given: " +givenAns);
	}
}
