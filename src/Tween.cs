/*
 * Collects easing functions that map a progress value t, usually in [0,1], to an eased factor.
 * Most of them return 0 at t = 0 and 1 at t = 1, while the Back and Elastic curves leave that
 * range in between. The Apply overloads turn elapsed time into such a factor with
 * Mathf.Clamp01(t/d) and blend a start value by b + c·factor, for floats and for 2-, 3- and
 * 4-component vectors. Any method matching the Function delegate can be passed in.
 */
using UnityEngine;

/// <summary>
/// The tween class contains a collection of different tweens that can be used as float functions
/// and as support for integration with animation curves.
///
/// 
/// A short cheat sheet:
/// http://blogs.msdn.com/b/xna/archive/2010/08/09/ease-functions-cheat-sheet.aspx
/// </summary>
public static class Tween
{
    public static float Linear(float t)
    {
        return t;
    }

    public static float QuadEaseIn(float t)
    {
        return t*t;
    }

    /// <summary>
    /// This expands to 2t − t², which is 0 at 0 and 1 at 1 with zero slope at the end.
    /// </summary>
    public static float QuadEaseOut(float t)
    {
        return -(t*(t - 2));
    }

    public static float QuadEaseInOut(float t)
    {
        // Both halves give 0.5 at t = 0.5, so the two parabolas meet without a jump.
        if (t < 0.5f)
        {
            return 2*t*t;
        }
        else
        {
            return -2*t*t + 4*t - 1;
        }
    }

    public static float CubeEaseIn(float t)
    {
        return t*t*t;
    }

    public static float CubeEaseOut(float t)
    {
        // Shifting t down by 1 mirrors the cubic, so t = 0 becomes −1 and returns 0.
        t = t - 1;
        return t*t*t + 1;
    }

    public static float CubeEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 4*t*t*t;
        }
        else
        {
            // This maps the second half onto [−1, 0]; at t = 0.5 it gives −1, and 0.5·(−1)³ + 1 =
            // 0.5 matches the first half.
            t = 2*t - 2;
            return 0.5f*t*t*t + 1;
        }
    }

    public static float QuarEaseIn(float t)
    {
        return t*t*t*t;
    }

    public static float QuarEaseOut(float t)
    {
        t = t - 1;
        return 1 - t*t*t*t;
    }

    public static float QuarEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 8*t*t*t*t;
        }
        else
        {
            t = t - 1;
            return -8*t*t*t*t + 1;
        }
    }

    public static float QuinEaseIn(float t)
    {
        return t*t*t*t*t;
    }

    public static float QuinEaseOut(float t)
    {
        t = t - 1;
        return t*t*t*t*t + 1;
    }

    public static float QuinEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 16*t*t*t*t*t;
        }
        else
        {
            t = 2*t - 2;
            return 0.5f*t*t*t*t*t + 1;
        }
    }

    public static float SinEaseIn(float t)
    {
        return Mathf.Sin((t - 1)*Mathf.PI*0.5f) + 1;
    }

    public static float SineEaseOut(float t)
    {
        return Mathf.Sin(t*Mathf.PI*0.5f);
    }

    public static float SineEaseInOut(float t)
    {
        return 0.5f*(1 - Mathf.Cos(t*Mathf.PI));
    }

    public static float CircularEaseIn(float t)
    {
        return 1 - Mathf.Sqrt(1 - (t*t));
    }

    /// <summary>
    /// This equals sqrt(1 − (t − 1)²), a quarter circle that reaches 1 at t = 1.
    /// </summary>
    public static float CircEaseOut(float t)
    {
        return Mathf.Sqrt((2 - t)*t);
    }

    public static float CircEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 0.5f*(1 - Mathf.Sqrt(1 - 4*(t*t)));
        }
        else
        {
            return 0.5f*(Mathf.Sqrt(-((2*t) - 3)*((2*t) - 1)) + 1);
        }
    }

    public static float ExpEaseIn(float t)
    {
        // Pow(2, −10) is about 0.001 rather than 0, so t = 0 is returned as is to start exactly at
        // 0; ExpEaseOut does the same at t = 1.
        return (t == 0.0f) ? t : Mathf.Pow(2, 10*(t - 1));
    }

    public static float ExpEaseOut(float t)
    {
        return (t == 1.0f) ? t : 1 - Mathf.Pow(2, -10*t);
    }

    public static float ExpEaseInOut(float t)
    {
        if (t == 0.0f || t == 1.0f) return t;

        if (t < 0.5f)
        {
            return 0.5f*Mathf.Pow(2, (20*t) - 10);
        }
        else
        {
            return -0.5f*Mathf.Pow(2, (-20*t) + 10) + 1;
        }
    }

    /// <summary>
    /// At t = 1 the sine of 13π/2 is 1 and the power term is 1, so the curve ends at 1 after
    /// oscillating with growing amplitude.
    /// </summary>
    public static float ElasticEaseIn(float t)
    {
        return Mathf.Sin(13f*(Mathf.PI*0.5f)*t)*Mathf.Pow(2, 10f*(t - 1f));
    }

    public static float ElasticEaseOut(float t)
    {
        // At t = 0 the sine term is −1 and the power term is 1, so the curve starts at 0.
        return Mathf.Sin(-13f*(Mathf.PI*0.5f)*(t + 1))*Mathf.Pow(2, -10f*t) + 1;
    }

    public static float ElasticEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 0.5f*Mathf.Sin(26.0f*(Mathf.PI*0.5f)*t)*Mathf.Pow(2, 10f*((2*t) - 1));
        }
        else
        {
            return 0.5f*(Mathf.Sin(-13f*(Mathf.PI*0.5f)*((2*t - 1) + 1))*Mathf.Pow(2, -10f*(2*t - 1)) + 2);
        }
    }

    public static float BackEaseIn(float t)
    {
        // Subtracting t·sin(πt) pulls early values below zero; for example, t = 0.5 gives 0.125 −
        // 0.5 = −0.375.
        return t*t*t - t*Mathf.Sin(t*Mathf.PI);
    }

    public static float BackEaseOut(float t)
    {
        float f = 1 - t;
        return 1 - (f*f*f - f*Mathf.Sin(f*Mathf.PI));
    }

    public static float BackEaseInOut(float t)
    {
        float f;
        if (t < 0.5f)
        {
            f = 2*t;
            return 0.5f*(f*f*f - f*Mathf.Sin(f*Mathf.PI));
        }

        f = (1 - (2*t - 1));
        return 0.5f*(1 - (f*f*f - f*Mathf.Sin(f*Mathf.PI))) + 0.5f;
    }

    public static float BounceEaseIn(float t)
    {
        // This mirrors BounceEaseOut in both time and value, so the bounces come at the start.
        return 1 - BounceEaseOut(1 - t);
    }

    public static float BounceEaseOut(float t)
    {
        // The first parabola reaches exactly 1 at t = 4/11, since 121·(16/121)/16 = 1; the next
        // arc also ends at 1 at t = 8/11.
        if (t < 4/11.0f)
        {
            return (121*t*t)/16.0f;
        }
        else if (t < 8/11.0f)
        {
            return (363/40.0f*t*t) - (99/10.0f*t) + 17/5.0f;
        }
        else if (t < 9/10.0f)
        {
            return (4356/361.0f*t*t) - (35442/1805.0f*t) + 16061/1805.0f;
        }
        else
        {
            return (54/5.0f*t*t) - (513/25.0f*t) + 268/25.0f;
        }
    }

    public static float BounceEaseInOut(float t)
    {
        if (t < 0.5f)
        {
            return 0.5f*BounceEaseIn(t*2);
        }
        else
        {
            return 0.5f*BounceEaseOut(t*2 - 1) + 0.5f;
        }
    }

    public static float BackInCubic(float t)
    {
        float rr = t*t;
        float rrr = rr*t;
        // 4t³ − 3t² is 0 at 0 and 1 at 1 but dips to 0.5 − 0.75 = −0.25 at t = 0.5.
        return 4.0f*rrr + -3.0f*rr;
    }

    public static float OutBackQuartic(float t)
    {
        float rr = t*t;
        float rrr = rr*t;
        // The five coefficients sum to 1, so the polynomial ends at 1 when t = 1, as OutBackCubic
        // and OutQuintic also do.
        return 0.1575f*rrr*rr
               + -10.5f*rr*rr
               + 20.79f*rrr
               + -19.295f*rr
               + 9.8475f*t;
    }

    public static float OutBackCubic(float t)
    {
        float rr = t*t;
        float rrr = rr*t;
        return 5.105f*rrr*rr
               + -15.315f*rr*rr
               + 19.315f*rrr
               + -14.105f*rr
               + 6f*t;
    }

    public static float OutQuintic(float t)
    {
        float rr = t*t;
        float rrr = rr*t;
        return 9.15f*rrr*rr
               + -24.9475f*rr*rr
               + 28.295f*rrr
               + -19.095f*rr
               + 7.5975f*t;
    }

    public delegate float Function(float t);

    ///
    /// <param name="f">normalized tween function [0-1]</param>
    /// <param name="t">Current time</param>
    /// <param name="b">Initial value of the animation property.</param>
    /// <param name="c">Bound of animation property</param>
    /// <param name="d">Animation duration</param>
    public static float Apply(Tween.Function f, float t, float b, float c, float d)
    {
        // Dividing by d and clamping holds the start or end value outside the duration; for
        // example, QuadEaseIn with t = 1, b = 10, c = 20 and d = 2 gives 10 + 20·0.25 = 15.
        return b + c*(f(Mathf.Clamp01(t/d)));
    }

    public static float Apply(float k, float b, float c)
    {
        // This takes an already computed eased factor k instead of a time, so no clamping is
        // applied.
        return b + c*k;
    }

    public static Vector2 Apply(
        Tween.Function f, float t, Vector2 b, Vector2 c, float d)
    {
        // This works like the float overload, with the vector c scaled by the single eased factor
        // and added to b.
        return b + c*(f(Mathf.Clamp01(t/d)));
    }

    public static Vector3 Apply(
        Tween.Function f, float t, Vector3 b, Vector3 c, float d)
    {
        return b + c*(f(Mathf.Clamp01(t/d)));
    }

    public static Vector4 Apply(
        Tween.Function f, float t, Vector4 b, Vector4 c, float d)
    {
        return b + c*(f(Mathf.Clamp01(t/d)));
    }
}
