/*
 * Pseudo-random generator that advances two state words with multiply-and-carry steps, then
 * combines them into a 32-bit value scaled into (0,1) and integer ranges. The seeds are static, so
 * every instance shares one state and each constructor overwrites it.
 */
using System;

public class CustomRNG
{

    public static uint SeedZ = 45656;
    public static uint SeedW = 62568;

    public CustomRNG() : this(SeedZ, SeedW) { }

    public CustomRNG(uint init_m_z) : this(init_m_z, SeedW) { }

    public CustomRNG(uint init_m_z, uint init_m_w)
    {
        SeedZ = init_m_z;
        SeedW = init_m_w;
    }

    private uint GetNextRandomness()
    {
        SeedZ = 36969 * (SeedZ & 65535) + (SeedZ >> 16);
        SeedW = 18000 * (SeedW & 65535) + (SeedW >> 16);
        return ((SeedZ << 16) + SeedW);
    }

    public int Next(int maxNo)
    {
        return Next(0, maxNo);
    }

    public int Next(int minNo, int maxNo)
    {
        return Convert.ToInt32(Math.Floor((maxNo-minNo)*this.Unif()) + minNo);
    }

    public double Unif()
    {
        // Adding 1 and dividing by 2^32 + 2 keeps the result strictly between 0 and 1.
        return (this.GetNextRandomness()+1d)/(Math.Pow(2,32)+2);
    }
}
