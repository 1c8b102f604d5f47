namespace ZALSALIN.DocGen.MVVM.Models
{
    /// <summary>
    /// A US state with its ID, full name and postal abbreviation
    /// </summary>
    public class State
    {
        /// <summary>
        /// The constructor stores the three values as given and checks none of them.
        /// </summary>
        public State(int stateID, string stateName, string abbreviation)
        {
            this.StateID = stateID;
            this.StateName = stateName;
            this.Abbreviation = abbreviation;
        }

        public int StateID { get; set; }
        public string Abbreviation { get; set; }

        public string StateName { get; set; }
    }
}
