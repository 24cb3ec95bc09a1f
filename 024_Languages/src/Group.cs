/*
 * Holds a named set of Eq pairs. Ordering compares the name with the other object's ToString(),
 * and ToString() returns the name, so Group arrays sort by name and can be binary-searched with a
 * plain group name string.
 */
using System ;

namespace Languages
{
    public sealed class Group : IComparable 
    {
        private string name ;
        private Eq[]   eqs ;

        public string Name
        {
            set { name = value ; }
            get { return name  ; }
        }

        public Eq[] Eqs
        {
            set { eqs = value ; }
            get { return eqs  ; }
        }

        public Group(string name , Eq[] eqs )

        {
            this.name = name ;
            this.eqs = eqs ;
        }

        public int CompareTo(object obj)
        {
            return this.name.CompareTo(obj.ToString()) ;
        }

		public override string ToString()
		{	    
			return name ;
		}
    }
}
