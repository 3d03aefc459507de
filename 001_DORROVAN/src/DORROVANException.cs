/*
 * Exception for the library's errors that appends the assembly's version text to every message.
 */
using System;


namespace DORROVAN {
	public class DORROVANException : Exception {
		static string MsgFull(string msgBase) => string.Format("{0} [DORROVAN {1}]", msgBase, DORROVANUtil.TextVer());

		public DORROVANException(string msg) : base(MsgFull(msg)) { }
	}
}
