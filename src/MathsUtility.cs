/*
 * Whole-number helpers. GreatestCommonDivisor works on the absolute values (Euclid), so its answer
 * is never negative and GCD(0, 0) is 0. LeastCommonMultiple of two numbers is 0 when either is 0,
 * else positive. The array form gives the length after which all patrols line up again: entries of
 * 0 (a patrol without time) are left out, and a null, empty or all-zero list gives 0.
 */
using System;

public static class MathsUtility {

	public static int GreatestCommonDivisor(int a, int b) {
		a = Math.Abs(a);
		b = Math.Abs(b);
		while (b != 0) {
			int remainder = a % b;
			a = b;
			b = remainder;
		}
		return a;
	}

	public static int LeastCommonMultiple(int a, int b) {
		if (a == 0 || b == 0)
			return 0;
		return Math.Abs(a / GreatestCommonDivisor(a, b) * b);
	}

	public static int LeastCommonMultiple(int[] numbers) {
		int result = 0;
		if (numbers == null)
			return result;
		for (int i = 0; i < numbers.Length; i++) {
			if (numbers[i] == 0)
				continue;
			result = (result == 0) ? Math.Abs(numbers[i]) : LeastCommonMultiple(result, numbers[i]);
		}
		return result;
	}
}
