/*
 * Exception with the fixed message "Invalid user", catchable as InvalidOperationException.
 */
using System;

namespace EltaVex.Backend.Rest.Redemption {
	public class InvalidUserException : InvalidOperationException {
		public InvalidUserException() : base("Invalid user") {

		}
	}
}
