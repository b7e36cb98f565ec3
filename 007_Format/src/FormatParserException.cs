/*
 * Exception type that always carries a message and the underlying cause.
 */
using System;

namespace Format {
	public class FormatParserException : Exception {
		/// <summary>
		/// Both arguments pass straight to Exception, so InnerException keeps the cause.
		/// </summary>
		public FormatParserException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
