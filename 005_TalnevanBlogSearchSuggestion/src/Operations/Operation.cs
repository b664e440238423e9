using System;

namespace Talnevan.Blog.Search.Suggestion.Operations
{
    /// <summary>
    /// Parsed form of a callback argument: an operation name followed by up to three arguments.
    /// </summary>
    internal class Operation
    {
        #region Members

        private string lNameOperation = string.Empty;
        private string lArgOne = string.Empty;
        private string lArgTwo = string.Empty;
        public string lArgThree;

        #endregion

        #region Constructors

        internal Operation(string pStr)
        {
            // The pieces are joined by ":|", with empty pieces dropped, so "addWord:|a:|b:|hello"
            // yields four parts; the fourth keeps the rest, so a phrase may hold ':' or '|'.
            string[] lCharSeparators = new string[] { ":|" };
            string[] lArr;

            lArr = pStr.Split(lCharSeparators, 4, StringSplitOptions.RemoveEmptyEntries);
            this.lNameOperation = lArr[0];
            // The name and first argument must be present; fewer than two parts throws
            // IndexOutOfRangeException.
            this.lArgOne = lArr[1];

            if (lArr.Length > 2)
            {
                this.lArgTwo = lArr[2];
            }
            // ArgThree stays null when absent, unlike the other arguments.
            if (lArr.Length > 3)
            {
                this.lArgThree = lArr[3];
            }
        }

        #endregion

        #region properties

        public string NameOperation
        {
            get { return lNameOperation; }
        }

        public string ArgOne
        {
            get { return lArgOne; }
        }

        public string ArgTwo
        {
            get { return lArgTwo; }
        }

        public string ArgThree
        {
            get { return lArgThree; }
        }


        #endregion
    }
}
