using System ;

namespace Languages
{
	/// <summary>
	/// One phrase pair, the original text and its translation. From is the lookup key.
	/// </summary>
	public sealed class Eq : IComparable
	{
        private string from ;
        private string to ;

	    public string From
	    {
	        set { from = value ; }
            get { return from  ; }
	    }

        public string To
        {
            set { to = value ; }
            get { return to  ; }
        }

        public Eq(string from , string to )
        {
            this.from = from ;
            this.to = to ;
        }

        /// <summary>
        /// This compares From with another Eq's From, or else with obj.ToString(). For a string
        /// argument, it orders by the source phrase.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Eq) return this.from.CompareTo(((Eq)obj).from) ;
            return this.from.CompareTo(obj.ToString()) ;
        }

        public override string ToString()
        {
            return this.from + " -> " + this.to ;
        }
    }
}
