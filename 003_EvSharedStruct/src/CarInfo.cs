/*
 * Plain data holders describing races, championships and cars, each with an internal name, a
 * display name and descriptive text. WipeZeroSettings gathers one list of each kind so the three
 * catalogues travel together as a single object.
 */
using System.Collections.Generic;

namespace EvSharedStruct
{
    public class RaceInfo
    {
        public string m_real_name;
        public string m_screen_name;
        public int m_difficulty;
        public string m_description;
        public string m_image;
    }

    public class ChampionshipInfo
    {
        public string m_real_name;
        public string m_screen_name;
        public string m_description;
    }

    public class CarInfo
    {
        public string m_real_name;
        public string m_screen_name;
        public string m_description;
        public string m_image;
        /// <summary>
        /// Car handling values are stored as raw floats with no range checks, so whatever code
        /// reads them decides their meaning.
        /// </summary>
        public float m_mass;
        public float m_speed;
        public float m_acceleration;
        public float m_boost;
        public float m_angle;
        public float m_grip;
    }

    public class WipeZeroSettings
    {
        public List<RaceInfo> m_races_info;
        public List<ChampionshipInfo> m_championship_info;
        public List<CarInfo> m_car_info;
    }


}
