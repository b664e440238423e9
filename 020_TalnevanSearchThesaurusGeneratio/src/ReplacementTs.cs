/*
 * Holds one thesaurus replacement: a name, a value, a list of pattern words or phrases and a list
 * of substitutions. The add methods keep each list free of exact repeats. The thesaurus loader
 * builds one of these per replacement element, and the save path writes each pattern and
 * substitution back as XML elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talnevan.Search.Thesaurus.Generation.Dom
{
    [Serializable]
    public class ReplacementTs
    {
        #region Variables

        private string mReplacementName = string.Empty;
        private string mReplacementValue = string.Empty;
        private List<string> mSub = null;
        private List<string> mPat = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves both lists null, so the list methods and IsReplacementValid need PatternTs and
        /// SubstitutionTs assigned first.
        /// </summary>
        internal ReplacementTs()
        { 
        }

        /// <summary>
        /// Both lists start empty, so an instance made here fails IsReplacementValid until a
        /// pattern is added.
        /// </summary>
        internal ReplacementTs(string pReplacementName, string pReplacementValue)
        {
            mReplacementName = pReplacementName;
            mReplacementValue = pReplacementValue;
            mSub = new List<string>();
            mPat = new List<string>();
        }
        #endregion

        #region Properties

        public string ReplacementName
        {
            get { return mReplacementName; }
            set { mReplacementName = value; }
        }

        public string ReplacementValue
        {
            get { return mReplacementValue; }
            set { mReplacementValue = value; }
        }

        public List<string> PatternTs
        {
            get { return mPat; }
            set { mPat = value; }
        }

        public List<string> SubstitutionTs
        {
            get { return mSub; }
            set { mSub = value; }
        }
        #endregion

        #region Validate Replacement

        /// <summary>
        /// Validate the replacemts, the replacement must have Pattern, Substitution is Optiona
        /// </summary>
        /// <returns>True if are valid false not is valid</returns>
        public bool IsReplacementValid()
        {
            bool lValid = true;
            // Only patterns count. A replacement with patterns but no substitutions is valid, and
            // on save it gets one empty sub element.
            if (mPat.Count == 0) 
            {
                lValid = false;
            }
            return lValid;
        }
        #endregion

        #region Add/Delete Patterns and Substitutions

        public void AddPatternWord(string pPattern)
        {
            // Contains uses case-sensitive ordinal equality, so "Car" and "car" can both be added.
            // An exact repeat throws, so loading a replacement with a repeated pat also throws.
            if (!mPat.Contains(pPattern))
            {
                mPat.Add(pPattern);
            }
            else
            {
                throw new Dom.Exception.ExceptioinReplacementTs("The word or phrase pattern exist");
            }
        }

        public void DeletePatternWord(string pPattern)
        {
            // An unknown word throws instead of being ignored.
            if (mPat.Contains(pPattern))
            {
                mPat.Remove(pPattern);
            }
            else
            {
                throw new Dom.Exception.ExceptioinReplacementTs("The word or phrase pattern not exist");
            }
        }
        
        public void AddSubstitutionWord(string pSub)
        {
            // The duplicate check covers this list only, so the same word may be both a pattern
            // and a substitution.
            if (!mSub.Contains(pSub))
            {
                mSub.Add(pSub);
            }
            else
            {
                throw new Dom.Exception.ExceptioinReplacementTs("The word or phrase substitution exist");
            }
        }

        public void DeleteSubstitutionWord(string pSub)
        {
            if (mSub.Contains(pSub))
            {
                mSub.Remove(pSub);
            }
            else
            {
                throw new Dom.Exception.ExceptioinReplacementTs("The word or phrase substitution not exist");
            }
        }
        #endregion

    }
}
