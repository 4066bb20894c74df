/*
 * Pairs a ParticleSystem with an emitCount value; serializable so fields and arrays of it appear
 * in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class ParticleInfo
{
    public ParticleSystem particleSystem;
    public int emitCount;

    public ParticleInfo(ParticleSystem _particleSystem, int _emitCount)
    {
        particleSystem = _particleSystem;
        emitCount = _emitCount;
    }
}
