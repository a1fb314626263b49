/*
 * Bounce easing from b to b + c over duration d, built from four parabolas; EaseIn mirrors EaseOut
 * in time and EaseInOut joins half-speed copies of both.
 */
using UnityEngine;

class Bounce : Ease {
    public static double EaseOut(double t, double b, double c, double d) {
        // 7.5625 is 2.75 squared, so the first arc reaches b + c exactly at t/d = 1/2.75; the
        // later arcs dip and return to it.
        if ((t /= d) < (1 / 2.75)) {
            return c * (7.5625 * t * t) + b;
        } else if (t < (2 / 2.75)) {
            return c * (7.5625 * (t -= (1.5 / 2.75)) * t + .75) + b;
        } else if (t < (2.5 / 2.75)) {
            return c * (7.5625 * (t -= (2.25 / 2.75)) * t + .9375) + b;
        } else {
            return c * (7.5625 * (t -= (2.625 / 2.75)) * t + .984375) + b;
        }
    }

    public static double EaseIn(double t, double b, double c, double d) {
        return c - EaseOut(d - t, 0, c, d) + b;
    }

    public static double EaseInOut(double t, double b, double c, double d) {
		if (t < d / 2)
		{
			return EaseIn(t * 2, 0, c, d) * .5 + b;
		}
		else
		{
			return EaseOut(t * 2 - d, 0, c, d) * .5 + c * .5 + b;
		}
    }
}
