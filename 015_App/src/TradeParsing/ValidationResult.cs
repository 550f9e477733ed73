/*
 * Holds the outcome of one validation check: a pass/fail flag, an error message and the indexes of
 * the columns it concerns, all set only through the constructors.
 */
using System.Collections.Generic;

namespace TradeParsing
{
    public record ValidationResult
    {
        private bool result;
        private string errorText;
        private List<int> relatedColumns;

        public bool Result { get => result; private set => result = value; }
        public string ErrorText { get => errorText; private set => errorText = value; }
        public List<int> RelatedColumns { get => relatedColumns; private set => relatedColumns = value; }

        public ValidationResult(bool result, string errorText, List<int> relatedColumns) 
        {
            this.Result = result;
            this.ErrorText = errorText;
            this.RelatedColumns = relatedColumns;
        }

        /// <summary>
        /// This overload passes a new empty list, so RelatedColumns is never null when no columns
        /// are given.
        /// </summary>
        public ValidationResult(bool result, string errorText) : this(result, errorText, new() { })
        {

        }
    }
}
