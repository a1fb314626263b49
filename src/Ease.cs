/*
 * Abstract base of the easing classes, holding two angle constants.
 */
using System;
using UnityEngine;

abstract class Ease {
    protected const double TWO_PI = Math.PI * 2;
    protected const double HALF_PI = Math.PI / 2;
}
