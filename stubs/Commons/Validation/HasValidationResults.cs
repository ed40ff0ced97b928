// Stand-in for the maker's Commons library: only the members this library calls.
using System.Collections.Generic;

namespace com.aldalin.brasalor.Commons.Validation
{
	public class HasValidationResults
	{
		public List<ValidationResult> ValidationResults = new List<ValidationResult>();

		protected void Return(int code, string message)
		{
			Return(code, null, message);
		}

		protected void Return(int code, object details, string message)
		{
			ValidationResults.Add(new ValidationResult { Code = code, Message = message, Details = details });
		}
	}
}
