/*
 * Keeps the standings of one championship. The constructor seeds every car name from Car.CarNames
 * with zero points in a random order, with the player's car last. Load appends the race list from
 * a content asset. After each race, MergePoints turns that race's finishing order into points,
 * stores it as the previous rank and re-sorts the running totals, and EndRace advances the race
 * counter. PointsCar is the record shared by both lists, and its comparison makes List.Sort order
 * cars from most to fewest points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using System.IO;

using EvSharedStruct;

namespace WipeZero.Game
{
    /// <summary>
    /// Pairs a car name with a point total, and sorting a list of these puts the highest total
    /// first.
    /// </summary>
    public class PointsCar : IComparable
    {
        public string m_car_name;
        public int m_points;
    
        /// <summary>
        /// Compares in reverse so that Sort yields descending order: against an argument holding
        /// 900 points, a car with 700 returns 1 and is placed after it. Equal totals return 0, so
        /// their relative order after Sort is not fixed. The cast throws if the argument is not a
        /// PointsCar.
        /// </summary>
        int IComparable.CompareTo(Object a_pointscar) 
        {
            PointsCar l_car;
            l_car = (PointsCar)a_pointscar;

            if (l_car.m_points > m_points)    
            {
              return 1;        
            }

            if (l_car.m_points < m_points)
            {         
              return -1;     
            }
            
            return 0; 
        }

    }

    public class Championship
    {
        private Evolv.EvEngine m_engine;
        private ContentManager m_content;

        private int m_current_race_number;
        private List<string> m_races;
        /// <summary>
        /// Running totals across the championship, re-sorted by MergePoints after each race.
        /// </summary>
        private List<PointsCar> m_cars;
        /// <summary>
        /// Finishing order with the points of the last race only; before any race, the shuffled
        /// starting order.
        /// </summary>
        private List<PointsCar> m_previous_rank;
        private string m_player;
        private string m_championship_name;
        /// <summary>
        /// Retries left, set from the difficulty in the constructor and changed through
        /// RetryNumber.
        /// </summary>
        private int m_retry_number;

        /// <summary>
        /// Content names of the ten championships. The selection screen indexes this with the
        /// chosen menu entry, so this order must match the menu's order.
        /// </summary>
        public static string[] m_championshipNames = {"Championship_ninja",
                                                      "Championship_pirate",
                                                      "Championship_viking",
                                                      "Championship_zombie",
                                                      "Championship_rookie",
                                                      "Championship_easy",
                                                      "Championship_normal",
                                                      "Championship_hard",
                                                      "Championship_extreme",
                                                      "Championship_ultimate"};


        public string Name
        {
            get { return m_championship_name; }
        }

        public string Player
        {
            get { return m_player; }
            set { m_player = value; }
        }

        public int CurrentRaceNumber
        {
            get { return m_current_race_number; }
        }

        public List<string> Races
        {
            get { return m_races; }
        }

        /// <summary>
        /// Valid only after Load has filled the race list and while CurrentRaceNumber is below
        /// Races.Count; otherwise the indexing throws.
        /// </summary>
        public string CurrentRace
        {
            get { return m_races[m_current_race_number]; }
        }

        public List<PointsCar> PreviousRank
        {
            get { return m_previous_rank; }
        }

        public List<PointsCar> Rank
        {
            get { return m_cars; }
        }

        public int RetryNumber
        {
            get { return m_retry_number; }
            set { m_retry_number = value; }
        }

        public Championship(Evolv.EvEngine an_engine, ContentManager a_content, WipeZeroSave a_saves, string a_player, string a_difficulty)
        {
            m_engine = an_engine;
            m_content = a_content;
            m_player = a_player;

            m_races = new List<string>();
            m_cars = new List<PointsCar>();
            m_previous_rank = new List<PointsCar>();
            // An unrecognised difficulty matches no case and leaves the retry count at its default
            // of 0.
            switch (a_difficulty)
            {
                case "Recruit":
                    m_retry_number = 5;
                    break;
                case "Pilot":
                    m_retry_number = 3;
                    break;
                case "Ace":
                    m_retry_number = 1;
                    break;
            }

            List<PointsCar> l_unsorted_rank = new List<PointsCar>();
            PointsCar l_pointscar = new PointsCar();
            // Skipping the player's name here lets it be appended once, at the end, after the
            // opponents have been shuffled.
            for (int i = 0; i < Car.CarNames.Length; ++i)
            {
                if (Car.CarNames[i] != a_player)
                {
                    l_pointscar = new PointsCar();
                    l_pointscar.m_car_name = Car.CarNames[i];
                    l_pointscar.m_points = 0;
                    l_unsorted_rank.Add(l_pointscar);
                }
            }

            // Shuffle previous Rank
            System.Random r = new System.Random();
            // Each pass picks a random remaining index and moves that car out, so every opponent
            // lands in m_previous_rank exactly once, in random order. For example, with three
            // left, r.Next() % 3 selects one of them.
            while (l_unsorted_rank.Count > 0)
            {
                int l_index = r.Next() % l_unsorted_rank.Count;

                m_previous_rank.Add(l_unsorted_rank[l_index]);
                l_unsorted_rank.RemoveAt(l_index);
            }

            l_pointscar = new PointsCar();
            l_pointscar.m_car_name = a_player;
            l_pointscar.m_points = 0;
            m_previous_rank.Add(l_pointscar);
            // Both fields now refer to the same list instance, so standings and previous rank stay
            // identical until MergePoints gives m_previous_rank a new list.
            m_cars = m_previous_rank;
        }

        /// <summary>
        /// Appends to m_races rather than replacing it, so a second call adds the races again; the
        /// file name also becomes Name.
        /// </summary>
        public void Load(String a_file_name)
        {
            ChampionshipSettings l_championship_settings = m_engine.Game.Content.Load<ChampionshipSettings>(Path.Combine(EvDirectories.ContentDirectory, "championshipSettings/" + a_file_name));
            m_races.AddRange(l_championship_settings.m_ChampionshipRacesNames);
            m_championship_name = a_file_name;
        }

        /// <summary>
        /// Once the counter reaches the race count, EndChampionship is called and CurrentRace must
        /// no longer be read.
        /// </summary>
        public void EndRace()
        {
            ++m_current_race_number;
            if (m_current_race_number >= m_races.Count)
            {
                EndChampionship();
            }
        }

        /// <summary>
        /// a_rank is this race's finishing order, with first place at index 0. Each position is
        /// worth 800 - 100 * index, plus a bonus of 200 for first and 100 for second. First
        /// therefore gets 1000, second 800, third 600, eighth 100 and ninth 0. The same amount goes
        /// into a fresh previous-rank list and, by name match, onto the running total in m_cars; a
        /// name absent from m_cars gets no total.
        /// </summary>
        public void MergePoints(List<Car> a_rank)
        {
            m_previous_rank = new List<PointsCar>();
            PointsCar l_car = null;
            for (int i = 0; i < a_rank.Count; ++i)
            {
                l_car = new PointsCar();
                l_car.m_car_name = a_rank[i].Name;
                l_car.m_points = 800 - i * 100;
                if (i == 0)
                {
                    l_car.m_points += 200;
                }
                else if (i == 1)
                {
                    l_car.m_points += 100;
                }
                m_previous_rank.Add(l_car);
                for (int j = 0; j < m_cars.Count; ++j)
                {
                    if (a_rank[i].Name == m_cars[j].m_car_name)
                    {
                        m_cars[j].m_points += 800 - i * 100;
                        if (i == 0)
                        {
                            m_cars[j].m_points += 200;
                        }
                        else if (i == 1)
                        {
                            m_cars[j].m_points += 100;
                        }
                    }
                }
            }
            // Re-sorts the totals highest first through PointsCar's comparison.
            m_cars.Sort();    
        }

        public void EndChampionship()
        {
        }
    }
}
