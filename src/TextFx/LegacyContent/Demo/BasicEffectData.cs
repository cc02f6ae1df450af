/*
 * Serializable name paired with random and synced EffectManager effects.
 */
using System;
using UnityEngine;

namespace TextFx.LegacyContent.Demo
{
    [Serializable]
    public class BasicEffectData
    {
        public EffectManager m_effect_random;
        public EffectManager m_effect_sync;
        public string m_name;
    }
}
