/*
 * Holds a language pack's code, display name and file path as found by GetLanguagePacks. The
 * values are set once in the constructor and have only getters.
 */
namespace Languages
{
    public sealed class LanguagePack
    {
        private string code ;
        private string name ;
        private string path ;

        public string Code
        {
            get { return code ; }
        }

        public string Name
        {
            get { return name ; }
        }

        public string Path
        {
            get { return path ; }
        }

        public LanguagePack(string code , string name , string path )
        {
            this.code = code ;
            this.name = name ;
            this.path = path ;
        }

        /// <summary>
        /// Returning the name lets list controls show packs by their display name.
        /// </summary>
        public override string ToString()
        {	    
            return name ;
        }
    }
}
