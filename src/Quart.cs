/*
 * Quartic ease-in-out from b to b + c over duration d, easing both ends.
 */
using UnityEngine;

class Quart : Ease {

    public static double EaseInOut(double t, double b, double c, double d) {
		if ((t = t / (d / 2)) < 1)
		{
			return c / 2 * t * t * t * t + b;
		}
		else
		{
			return -c / 2 * ((t -= 2) * t * t * t - 2) + b;
		}
    }
}
