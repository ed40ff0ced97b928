// Stand-in for the maker's Commons library: only the members this library calls.
namespace com.aldalin.brasalor.Commons.Validation
{
	public class ValidationResult
	{
		public int Code { get; set; }
		public string Message { get; set; }
		public object Details { get; set; }
	}
}
