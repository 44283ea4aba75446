/*
 * Seeds and wraps several pseudo-random generators. UtilRNG.Start creates them and starts a
 * coroutine that fetches mURL and parses up to 32 numbers into mSeed, falling back to Unity's
 * Random on error. Init passes mSeed to RNGMersenneTwister and RNGISSAC, folds it to 16 words for
 * RNGWell and RNGXORShift1024, then sets the initialized flag. The static Rand methods draw from
 * RNGWell and the RandSecure methods from RNGISSAC; before Start those fields are null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

#region MERSENNE_TWISTER
public class RNGMersenneTwister
{
    const int N = 624;
    const int M = 397;
    const ulong MATRIX_A = 0x9908b0dfUL;   /* constant vector a */
    const ulong UPPER_MASK = 0x80000000UL; /* most significant w-r bits */
    const ulong LOWER_MASK = 0x7fffffffUL; /* least significant r bits */

    ulong[] mt = new ulong[N]; /* the array for the state vector  */
    int mti = N + 1; /* mti==N+1 means mt[N] is not initialized */

    ulong[] mag01 = new ulong[2] { 0x0UL, MATRIX_A };

    /* initializes mt[N] with a seed */
    public void Init(ulong s)
    {
        mt[0] = s & 0xffffffffUL;

        for (mti = 1; mti < N; mti++)
        {
            // Each word is built from the previous one, so the loop must run in index order; the
            // product can exceed 32 bits, hence the mask after it.
            mt[mti] =
                (1812433253UL * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (ulong)mti);
            /* See Knuth TAOCP Vol2. 3rd Ed. P.106 for multiplier. */
            /* In the previous versions, MSBs of the seed affect   */
            /* only MSBs of the array mt[].                        */

            mt[mti] &= 0xffffffffUL;
            /* for >32 bit machines */
        }
    }

    /* initialize by an array with array-length */
    /* init_key is the array for initializing keys */
    /* key_length is its length */

   public void Init(ulong[] init_key)
    {
        // Starts from a fixed base seed, then runs max(N, key length) mixing steps, with i cycling
        // over 1..N-1 and j over the key. With UtilRNG's 32 words that is 624 steps, so key words
        // 0..15 enter 20 times and words 16..31 enter 19 times. init_key must not be empty.
        int i, j, k;
        Init(19650218UL);
        i = 1; j = 0;
        k = (N > init_key.Length) ? N : init_key.Length;
        for (; k > 0; k--)
        {
            mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1664525UL))
                + init_key[j] + (ulong)j; /* non linear */
            mt[i] &= 0xffffffffUL; /* for WORDSIZE > 32 machines */
            i++; j++;
            if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
            if (j >= init_key.Length) j = 0;
        }
        for (k = N - 1; k > 0; k--)
        {
            // This pass runs N-1 more steps from wherever i stopped and subtracts the index
            // instead of adding a key word. ulong subtraction can wrap past zero, and the mask
            // below keeps the low 32 bits, matching 32-bit wraparound.
            mt[i] = (mt[i] ^ ((mt[i - 1] ^ (mt[i - 1] >> 30)) * 1566083941UL))
                - (ulong)i; /* non linear */
            mt[i] &= 0xffffffffUL; /* for WORDSIZE > 32 machines */
            i++;
            if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
        }

        mt[0] = UPPER_MASK; /* MSB is 1; assuring non-zero initial array */
    }
}
#endregion MERSENNE_TWISTER

#region WELL
/// <summary>
/// Its state and index are static, so all RNGWell instances share one stream and any Init reseeds
/// it for every caller.
/// </summary>
public class RNGWell
{
    static ulong[] state = new ulong[16];  //state vector
    static uint index = 0;   //index pointer

    /// <summary>
    /// Copies pSeed[1..15] into state; slot 0 and any slot past pSeed's end keep their old values,
    /// which are zero before the first Init. UtilRNG passes 16 words, so slots 1 to 15 are set.
    /// </summary>
    public void Init(ulong[] pSeed)
    {
        index = 0;

        for (int i = 1; i < state.Length; ++i)
        {
            if (i < pSeed.Length)
            {
                state[i] = pSeed[i];
            }
        }
    }

    // Returns a random 64-bit unsigned integer.
    public ulong Rand64()
    {

        ulong a, b, c, d;

        a = state[index];
        c = state[(index + 13) & 15];
        b = a ^ c ^ (a << 16) ^ (c << 15);
        c = state[(index + 9) & 15];
        c ^= c >> 11;
        a = state[index] = b ^ c;
        d = a ^ ((a << 5) & 0xDA442D24UL);
        // (index + 15) & 15 steps back one slot modulo 16, so index 0 becomes 15 and 5 becomes 4.
        index = (index + 15) & 15;
        a = state[index];
        state[index] = a ^ b ^ d ^ (a << 2) ^ (b << 18) ^ (c << 28);

        return state[index];
    }
}
#endregion WELL

#region XORSHIFT1024
public class RNGXORShift1024
{
    static ulong[] state = new ulong[16];
    int p;

    public void Init(ulong[] pSeed)
    {
        p = 0;

        for (int i = 1; i < state.Length; ++i)
        {
            if (i < pSeed.Length)
            {
                state[i] = pSeed[i];
            }
        }
    }
}
#endregion

#region ISAAC
//Class encapsulating ISAAC RNG
public class RNGISSAC
{
    public const int SIZEL = 8;
    public const int SIZE = 1 << SIZEL;
    /// <summary>
    /// SIZE is 256, and MASK is 255 shifted left by 2, so (x &amp; MASK) &gt;&gt; 2 takes bits 2 to
    /// 9 of x as an index from 0 to 255.
    /// </summary>
    public const int MASK = ((SIZE - 1) << 2);
    public int count = 0;                      /* Number of unused random ints */
    public int[] rsl;                       /* the results: given a and b, generate n */
    int[] mem;                              /* the internal state */

    int a;                                /* accumulates */
    int b;                                /* the last result */
    int c;                                /* counts  generator calls */

    /// <summary>
    /// Allocates fresh mem and rsl and copies up to 256 seed words into rsl, where the int cast
    /// keeps each word's low 32 bits. The rest stay zero, then the seeded setup runs.
    /// </summary>
    public void Init(ulong[] seed)
    {
        mem = new int[SIZE];
        rsl = new int[SIZE];

        for (int i = 0; i < seed.Length && i < SIZE; ++i)
            rsl[i] = (int)seed[i];

        Init(true);
    }

    /// <summary>
    /// Makes 256 new results in rsl while updating mem in place, after b first gains the
    /// incremented counter c. The first loop walks i over mem's lower half while j reads the upper
    /// half, and the second loop does the reverse, with four unrolled steps per round.
    /// </summary>
    public void Isaac()
    {
        int i, j, x, y;

        b += ++c;
        for (i = 0, j = SIZE / 2; i < SIZE / 2;)
        {
            /* Step 1 */
            x = mem[i];
            a ^= a << 13;
            a += mem[j++];
            // The index takes bits 2 to 9 of x; the output, which also becomes b, looks up bits 10
            // to 17 of y. int overflow wraps in C#'s default unchecked context.
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            // Casting to uint before shifting makes this a logical shift, so the sign bit is not
            // copied down as >> on int would do.
            a ^= (int)(((uint)a) >> 6);
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            a ^= a << 2;
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            a ^= (int)(((uint)a) >> 16);
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;
        }

        // i carries on from SIZE/2, where the first loop left it; only j restarts at 0.
        for (j = 0; j < SIZE / 2;)
        {
            /* Step 1 */
            x = mem[i];
            a ^= a << 13;
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            a ^= (int)(((uint)a) >> 6);
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            a ^= a << 2;
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;

            /* Step 1 */
            x = mem[i];
            a ^= (int)(((uint)a) >> 16);
            a += mem[j++];
            mem[i] = y = mem[(x & MASK) >> 2] + a + b;
            /* Step 2 */
            rsl[i++] = b = mem[((y >> SIZEL) & MASK) >> 2] + x;
        }
    }

    /* if (flag==true), then use the contents of rsl[] to initialize mem[]. */
    public void Init(bool flag)
    {

        // Mixes h and g[1..7], all started at gold, for four rounds. Then, for each block of 8
        // words, it adds rsl in when flag is set, mixes again and stores the words into mem. With
        // flag, a second pass adds mem back in so each seed word reaches every block. It ends by
        // generating the first results.
        int i, j, k, h;
        int[] g = new int[8];


        int gold = unchecked((int)0x9e3779b9);

        int[] m = mem;
        int[] r = rsl;

        h = gold;
        g[0] = gold;

        for (g[1] = gold, g[2] = gold, g[3] = gold, g[4] = gold, g[5] = gold, g[6] = gold, g[7] = gold, i = 0; i < 4; ++i)     /* scramble it */
        {
            h ^= g[1] << 11; g[3] += h; g[1] += g[2];
            g[1] ^= (int)(((uint)g[2]) >> 2); g[4] += g[1]; g[2] += g[3];
            g[2] ^= g[3] << 8; g[5] += g[2]; g[3] += g[4];
            g[3] ^= (int)(((uint)g[4]) >> 16); g[6] += g[3]; g[4] += g[5];
            g[4] ^= g[5] << 10; g[7] += g[4]; g[5] += g[6];
            g[5] ^= (int)(((uint)g[6]) >> 4); h += g[5]; g[6] += g[7];
            g[6] ^= g[7] << 8; g[1] += g[6]; g[7] += h;
            g[7] ^= (int)(((uint)h) >> 9); g[2] += g[7]; h += g[1];
        }


        for (i = 0; i < SIZE; i += 8)
        {
            if (flag)
            {       /* use all the information in the seed */
                h += r[i]; g[1] += r[i + 1]; g[2] += r[i + 2]; g[3] += r[i + 3];
                g[4] += r[i + 4]; g[5] += r[i + 5]; g[6] += r[i + 6]; g[7] += r[i + 7];
            }
            h ^= g[1] << 11; g[3] += h; g[1] += g[2];
            g[1] ^= (int)(((uint)g[2]) >> 2); g[4] += g[1]; g[2] += g[3];
            g[2] ^= g[3] << 8; g[5] += g[2]; g[3] += g[4];
            g[3] ^= (int)(((uint)g[4]) >> 16); g[6] += g[3]; g[4] += g[5];
            g[4] ^= g[5] << 10; g[7] += g[4]; g[5] += g[6];
            g[5] ^= (int)(((uint)g[6]) >> 4); h += g[5]; g[6] += g[7];
            g[6] ^= g[7] << 8; g[1] += g[6]; g[7] += h;
            g[7] ^= (int)(((uint)h) >> 9); g[2] += g[7]; h += g[1];
            m[i] = h; m[i + 1] = g[1]; m[i + 2] = g[2]; m[i + 3] = g[3];
            m[i + 4] = g[4]; m[i + 5] = g[5]; m[i + 6] = g[6]; m[i + 7] = g[7];
        }

        if (flag)
        {
            /* do a second pass to make all of the seed affect all of m */
            for (i = 0; i < SIZE; i += 8)
            {
                h += m[i]; g[1] += m[i + 1]; g[2] += m[i + 2]; g[3] += m[i + 3];
                g[4] += m[i + 4]; g[5] += m[i + 5]; g[6] += m[i + 6]; g[7] += m[i + 7];
                h ^= g[1] << 11; g[3] += h; g[1] += g[2];
                g[1] ^= (int)(((uint)g[2]) >> 2); g[4] += g[1]; g[2] += g[3];
                g[2] ^= g[3] << 8; g[5] += g[2]; g[3] += g[4];
                g[3] ^= (int)(((uint)g[4]) >> 16); g[6] += g[3]; g[4] += g[5];
                g[4] ^= g[5] << 10; g[7] += g[4]; g[5] += g[6];
                g[5] ^= (int)(((uint)g[6]) >> 4); h += g[5]; g[6] += g[7];
                g[6] ^= g[7] << 8; g[1] += g[6]; g[7] += h;
                g[7] ^= (int)(((uint)h) >> 9); g[2] += g[7]; h += g[1];
                m[i] = h; m[i + 1] = g[1]; m[i + 2] = g[2]; m[i + 3] = g[3];
                m[i + 4] = g[4]; m[i + 5] = g[5]; m[i + 6] = g[6]; m[i + 7] = g[7];
            }
        }

        Isaac(); /* fill in the first set of results */
        // All 256 results are unused; Rand32 decrements before reading, so its first value is
        // rsl[255].
        count = SIZE; /* prepare to use the first set of results */
    }

    //Get a good 32-bit random integer
    public ulong Rand32()
    {
        // The test uses count's old value. After Init (256) the first call returns rsl[255], the
        // 256th returns rsl[0], and the 257th refills and returns rsl[255] again.
        if (count-- == 0)
        {
            Isaac();
            count = RNGISSAC.SIZE - 1;
        }

        return (uint)rsl[count];
    }
}
#endregion ISAAC

public class UtilRNG : MonoBehaviour
{
    string mURL = "https://www.random.org/integers/?num=32&min=0&max=1000000000&col=1&base=10&format=plain&rnd=new";
    
    private ulong[] mSeed;

    private static RNGMersenneTwister mRNGMersenne;
    private static RNGWell mRNGWell;
    private static RNGXORShift1024 mRNGXorShift1024;
    private static RNGISSAC mRNGISSAC;
    static bool mIsInitialized = false;

    public bool mKeepRunning = false;
    public int mMaxRunningIterationsPerUpdate = 10;

    // Use this for initialization
    void Start()
    {
        mRNGMersenne = new RNGMersenneTwister();
        mRNGWell = new RNGWell();
        mRNGISSAC = new RNGISSAC();
        mRNGXorShift1024 = new RNGXORShift1024();

        mSeed = new ulong[32];

        StartCoroutine("InitWWW");
    }

    // Update is called once per frame
    //Run PRNG
    void Update()
    {
        if (mIsInitialized)
        {
            if (mKeepRunning)
            {
                // Rand(0, max) includes both ends, so with the default 10 each frame burns 0 to 10
                // pairs of Rand and RandSecure draws, advancing both states.
                int lNumIterations = (int)Rand(0, mMaxRunningIterationsPerUpdate);

                for (int i = 0; i < lNumIterations; ++i)
                {
                    Rand();
                    RandSecure();
                }
            }
        }
    }

    IEnumerator InitWWW()
    {
        WWW lWWW = new WWW(mURL);

        yield return lWWW;

        try
        {
            //If there was an error, create a random seed
            if (lWWW.error != null && lWWW.error.Length > 0)
            {
                Debug.Log(this.GetType ().Name + ": InitWWW(): Failed to get random data from WWW");

                for (int i = 0; i < mSeed.Length; ++i)
                {
                    mSeed[i] = (ulong)Random.Range(1, int.MaxValue);
                }
            }
            else
            {
                char[] lDelimiters = { ' ', '\n', '\t', ',' };
                string[] lSeedStrings = lWWW.text.Split(lDelimiters);

                for (int i = 0; i < mSeed.Length; ++i)
                {
                    // Fewer than 32 entries leave later words unchanged, zero on the first run; an
                    // empty entry from doubled delimiters makes ToUInt64 throw and reach the
                    // catch.
                    if (i < lSeedStrings.Length)
                    {
                        mSeed[i] = System.Convert.ToUInt64(lSeedStrings[i]);
                    }
                }
            }
        }
        catch (System.Exception)
        {
            for (int i = 0; i < mSeed.Length; ++i)
            {
                mSeed[i] = (ulong)Random.Range(1, int.MaxValue);
            }
        }

        Init();
    }

    void Init()
    {
        mRNGMersenne.Init(mSeed);
        mRNGISSAC.Init(mSeed);

        ulong[] tempSeed = new ulong[16];

        // With 32 seed words and 16 slots, i + 16 < 32 always holds, so each slot is mSeed[i] XOR
        // mSeed[i + 16]; for example, 5 and 3 give 6. The else branch copies only when mSeed is
        // shorter.
        for(int i = 0; i < tempSeed.Length; ++i)
        {
            if(i + tempSeed.Length < mSeed.Length)
            {
                tempSeed[i] = mSeed[i] ^ mSeed[i + tempSeed.Length];
            }
            else if(i < mSeed.Length)
            {
                tempSeed[i] = mSeed[i];
            }
        }

        mRNGWell.Init(tempSeed);
        mRNGXorShift1024.Init(tempSeed);

        mIsInitialized = true;
    }

    public static bool IsInitialized()
    {
        return mIsInitialized;
    }

    //Rand Functions are the actual PRNG functions
    public static ulong Rand()
    {
        return mRNGWell.Rand64();
    }

    public static ulong RandSecure()
    {
        return mRNGISSAC.Rand32();
    }

    /// <summary>
    /// Returns a value in [pA, pB] with both ends included, swapping reversed bounds; equal bounds
    /// return pA without drawing.
    /// </summary>
    public static long Rand(int pA, int pB)
    {
        if (pA > pB)
        {
            int lTemp = pB;
            pB = pA;
            pA = lTemp;
        }
        else if (pA == pB)
        {
            return pA;
        }

        ulong lRand;

        ulong lRange = (ulong)(pB - pA + 1);
        // Range counts both ends, so Rand(3, 7) has 5 values; redrawing anything at or above
        // lScaler, a multiple of 5 near long.MaxValue, keeps each remainder equally likely.
        ulong lScaler = (ulong)((double)long.MaxValue / lRange) * lRange;

        do
        {
            lRand = Rand();
        } while (lRand >= lScaler);

        lRand %= lRange;
        return (long)lRand + pA;
    }

    /// <summary>
    /// Uses the same inclusive rule as Rand(int, int), but draws 32-bit values from RNGISSAC with
    /// the cutoff near uint.MaxValue; RandSecure(1, 6) keeps draws below a multiple of 6 and
    /// returns draw % 6 + 1.
    /// </summary>
    public static long RandSecure(int pA, int pB)
    {
        if (pA > pB)
        {
            int lTemp = pB;
            pB = pA;
            pA = lTemp;
        }
        else if (pA == pB)
        {
            return pA;
        }

        long lRand;

        int lRange = pB - pA + 1;
        long lScaler = (long)((double)uint.MaxValue / lRange) * lRange;


        do
        {
            lRand = (long)RandSecure();
        } while (lRand >= lScaler);

        return lRand % lRange + pA;
    }

    //Resolution of precision == U32_Max
    public static double RandD1()
    {
        // The low 32 bits of the draw land in [0, 1] with both ends included.
        return (uint)Rand() * (1.0 / uint.MaxValue);
    }

    //Resolution of precision == U32_Max + 1
    public static double RandD2()
    {
        // Dividing by 2^32 puts the low 32 bits of the draw in [0, 1), never reaching 1.
        return (uint)Rand() * (1.0 / 4294967296.0);
    }
}
