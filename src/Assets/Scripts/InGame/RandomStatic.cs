/*
 * Offers two seeded random sources. Next wraps System.Random, while Next2 derives values from
 * chained modular exponentiation over static state. SetSeed and RandomSeed reset that state, so
 * one seed replays the same Next2 sequence.
 */
using System;

class RandomStatic
{
    static System.Random randy = new System.Random();

    static uint sy = 0, prime = 4294967291, ord = 4294967290, xy = 0,xs = 0,generator = 4294967279;

    static void ResetRandomSetting()
    {
        prime = 4294967291;
        ord = 4294967290;
        generator = 4294967279;
        sy = 0;
        xs = 0;
        xy = 0;
    }

    public static int Next(int min, int max)
    {
        return randy.Next(min, max);
    }

    public static int Next2(int min, int max)
    {
        int temp = (int)(getFloat(0, 0, (uint)seed) * 100000);

        // Scales the float up to an integer, then folds it into the range from min up to max; max
        // equal to min throws DivideByZeroException.
        temp = temp % (max - min) + min;

        return temp;
    }

    static int seed;

    public static void SetSeed(int seed)
    {
        randy = new System.Random(seed);
        RandomStatic.seed = seed;
        ResetRandomSetting();
    }

    public static int RandomSeed()
    {
        seed = DateTime.Now.Millisecond;
        randy = new System.Random(seed);
        ResetRandomSetting();

        return seed;
    }

    public static float getFloat(uint x, uint y, uint seed)
    {
        sy = modPow(generator, ((ulong)(seed) << 32) + (ulong)y, prime);
        xs = modPow(generator, (((ulong)x << 32) + ((ulong)(seed))), prime);
        // xy feeds its own previous value back in, so each Next2 call differs even though x, y and
        // seed stay fixed.
        xy = modPow(generator, (((ulong)sy << 32) + (ulong)xy), prime);
        return (float)(xy) / (float)ord;
    }

    static ulong b, ret;
    /// <summary>
    /// Square-and-multiply exponentiation. Both operands stay below m, which is under 2^32, so
    /// products fit in a ulong.
    /// </summary>
    static uint modPow(uint bb, ulong e, uint m)
    {
        b = bb; 
        ret = 1;
        while (e > 0)
        {
            if (e % 2 == 1) { ret = (ret * b) % (uint)m; }
            e >>= 1;
            b = (b * b) % m;
        }
        return (uint)ret;
    }
}
