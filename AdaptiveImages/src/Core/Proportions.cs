/*
 * Stores a width-to-height ratio as whole numbers reduced by their greatest common divisor, and
 * exposes it as a double.
 */
using System;
using System.Diagnostics;

namespace AdaptiveImages.Core;

[DebuggerDisplay("{X}:{Y}")]
public class Proportions : IProportions
{
    private Proportions()
    {
    }

    public Proportions(int width, int height)
    {
        var proportions = Normalize(width, height);
        X = proportions.X;
        Y = proportions.Y;
    }
        
    public int X { get; private set; }

    public int Y { get; private set; }

    public double Ratio
    {
        get
        {
            // Guards against division by zero; a non-positive Y reports a ratio of 0.
            if (Y <= 0)
                return 0;
            return (double) X / Y;
        }
    }

    /// <summary>
    /// Euclid's algorithm via repeated modulo finds the divisor: 1920x1080 steps through 840, 240,
    /// 120, then 0, leaving 120 and giving 16:9. An input of 0x0 becomes 1:1.
    /// </summary>
    public static Proportions Normalize(int width, int height)
    {
        var w = width;
        var h = height;

        while (w > 0 && h > 0)
        {
            if (w > h)
                w = w % h;
            else
                h = h % w;
        }

        var result = w == 0 ? h : w;
        if (result == 0)
        {
            if (width == height)
                return new Proportions {X = 1, Y = 1};
            throw new ArgumentException($"Cannot calculate proportions for size {width}x{height}");
        }
        return new Proportions
        {
            X = width / result,
            Y = height / result,
        };
    }
}
