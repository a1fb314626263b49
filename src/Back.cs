/*
 * Back easing: maps time t in 0..d to a value from b at t = 0 to b + c at t = d that overshoots
 * that range; overloads without s use 1.70158.
 */
using UnityEngine;

class Back : Ease {
    public static double EaseIn(double t, double b, double c, double d) {
        double s = 1.70158;
        // (s + 1) * t - s stays negative until t/d reaches s / (s + 1), about 0.63, so the value
        // dips below b first.
        return c * (t /= d) * t * ((s + 1) * t - s) + b;
    }

    public static double EaseOut(double t, double b, double c, double d) {
		double s = 1.70158;
        return c * ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) + b;
    }
		
    public static double EaseInOut(double t, double b, double c, double d) {
		double s = 1.70158;
        if ((t = t / (d / 2)) < 1)
		{
			// s *= 1.525 takes effect before the trailing s is read, so both uses of s see about
			// 2.595.
			return c / 2 * (t * t * (((s *= (1.525)) + 1) * t - s)) + b;
		}
		else
		{
			return c / 2 * ((t -= 2) * t * (((s *= (1.525)) + 1) * t + s) + 2) + b;
		}
    }

    public static double EaseIn(double t, double b, double c, double d, double s) {
        return c * (t /= d) * t * ((s + 1) * t - s) + b;
    }

    public static double EaseOut(double t, double b, double c, double d, double s) {
        return c * ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) + b;
    }

    public static double EaseInOut(double t, double b, double c, double d, double s) {
        if ((t = t / (d / 2)) < 1)
            return c / 2 * (t * t * (((s *= (1.525)) + 1) * t - s)) + b;
        return c / 2 * ((t -= 2) * t * (((s *= (1.525)) + 1) * t + s) + 2) + b;
    }
}
