/*
 * Circular easing from b at t = 0 to b + c at t = d along quarter-circle arcs.
 */
using System;
using UnityEngine;

class Circ : Ease {

    public static double EaseIn(double t, double b, double c, double d) {
        // t/d must stay within 0..1; beyond it the square root gets a negative argument and
        // returns NaN.
        return -c * (System.Math.Sqrt(1 - (t /= d) * t) - 1) + b;
    }

    public static double EaseOut(double t, double b, double c, double d) {
        return c * System.Math.Sqrt(1 - (t = t / d - 1) * t) + b;
    }

    public static double EaseInOut(double t, double b, double c, double d) {
		if ((t = t / (d / 2)) < 1)
		{
			return -c / 2 * (System.Math.Sqrt(1 - t * t) - 1) + b;
		}
		else
		{
			return c / 2 * (System.Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
		}
    }
}
