/*
 * Plain data holder for tilt-key state. It keeps three KATAMUKI values (current, previous and move
 * speed), a 64-bit key value, two int fields and several triples of short angles. A private
 * delegate type that takes a GameLib is also declared here.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    public class KATAMUKI_KEY
    {
        public KATAMUKI _katamuki_key_pos;
        public KATAMUKI _katamuki_key_pos_old;
        public KATAMUKI _katamuki_key_move_spd;
        public Int64 _katamuki_key;
        public int _key_asobix;
        public int _key_asobiy;
        public short base_degx, base_degy, base_degz;

        public short nor_degx;
        public short nor_degy;
        public short nor_degz;

        public short now_degx;
        public short now_degy;
        public short now_degz;

        public short mv_degx;
        public short mv_degy;
        public short mv_degz;

        public short spd_degx;
        public short spd_degy;
        public short spd_degz;

        public short _katamuki_power_right_left;
        public short _katamuki_power_up_down;

        public KATAMUKI_KEY()
        {
            // The constructor allocates all three KATAMUKI objects, so they are never null after
            // construction.
            _katamuki_key_pos = new KATAMUKI();
            _katamuki_key_pos_old = new KATAMUKI();
            _katamuki_key_move_spd = new KATAMUKI();
        }
    }

    private delegate void Delegate(GameLib app);
}
