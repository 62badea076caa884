/*
 * Exception with the fixed message "Invalid key", catchable as InvalidOperationException.
 */
using System;

namespace EltaVex.Backend.Rest.Redemption {
	public class InvalidKeyException : InvalidOperationException {
		public InvalidKeyException() : base("Invalid key") {

		}
	}
}
