/*
 * Supplies one shared, fixed list of the 50 US states as State objects. The static constructor
 * fills the list once, before any static member of StateList is first used, so States never
 * returns a list that has not been built. Every caller gets the same List instance, so an item
 * added, removed or changed through States is seen by all later callers.
 */
using System.Collections.Generic;

namespace ZALSALIN.DocGen.MVVM.Models
{
    /// <summary>
    /// Holds the list of all 50 US states
    /// </summary>
    public static class StateList
    {
        /// <summary>
        /// Backing list for States. Because it is public, it can also be read or replaced directly,
        /// and States returns whatever it holds at that moment.
        /// </summary>
        public static List<State> _states;

        static StateList()
        {
            GetStates();
        }

        public static List<State> States
        {
            // Returns the list itself, not a copy.
            get { return _states; }
        }

        private static void GetStates()
        {
            // IDs run from 1 to 50 in alphabetical order of state name, so each item's ID is its
            // index plus one; for example, States[4] is California with ID 5 and abbreviation CA.
            _states = new List<State>
            {
                new State(1, "Alabama", "AL"),
                new State(2, "Alaska", "AK"),
                new State(3, "Arizona", "AZ"),
                new State(4, "Arkansas", "AR"),
                new State(5, "California", "CA"),
                new State(6, "Colorado", "CO"),
                new State(7, "Connecticut", "CT"),
                new State(8, "Delaware", "DE"),
                new State(9, "Florida", "FL"),
                new State(10, "Georgia", "GA"),
                new State(11, "Hawaii", "HI"),
                new State(12, "Idaho", "ID"),
                new State(13, "Illinois", "IL"),
                new State(14, "Indiana", "IN"),
                new State(15, "Iowa", "IA"),
                new State(16, "Kansas", "KS"),
                new State(17, "Kentucky", "KY"),
                new State(18, "Louisiana", "LA"),
                new State(19, "Maine", "ME"),
                new State(20, "Maryland", "MD"),
                new State(21, "Massachusetts", "MA"),
                new State(22, "Michigan", "MI"),
                new State(23, "Minnesota", "MN"),
                new State(24, "Mississippi", "MS"),
                new State(25, "Missouri", "MO"),
                new State(26, "Montana", "MT"),
                new State(27, "Nebraska", "NE"),
                new State(28, "Nevada", "NV"),
                new State(29, "New Hampshire", "NH"),
                new State(30, "New Jersey", "NJ"),
                new State(31, "New Mexico", "NM"),
                new State(32, "New York", "NY"),
                new State(33, "North Carolina", "NC"),
                new State(34, "North Dakota", "ND"),
                new State(35, "Ohio", "OH"),
                new State(36, "Oklahoma", "OK"),
                new State(37, "Oregon", "OR"),
                new State(38, "Pennsylvania", "PA"),
                new State(39, "Rhode Island", "RI"),
                new State(40, "South Carolina", "SC"),
                new State(41, "South Dakota", "SD"),
                new State(42, "Tennessee", "TN"),
                new State(43, "Texas", "TX"),
                new State(44, "Utah", "UT"),
                new State(45, "Vermont", "VT"),
                new State(46, "Virginia", "VA"),
                new State(47, "Washington", "WA"),
                new State(48, "West Virginia", "WV"),
                new State(49, "Wisconsin", "WI"),
                new State(50, "Wyoming", "WY")
            };
        }
    }
}
