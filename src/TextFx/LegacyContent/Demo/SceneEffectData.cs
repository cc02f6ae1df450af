/*
 * Serializable named synced effect with a position offset for placement.
 */
using System;
using UnityEngine;

namespace TextFx.LegacyContent.Demo
{
    [Serializable]
    public class SceneEffectData
    {
        public EffectManager m_effect_sync;
        public string m_name;
        public Vector3 m_position_offset;
    }
}
