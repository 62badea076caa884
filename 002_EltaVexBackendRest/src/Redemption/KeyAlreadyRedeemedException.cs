/*
 * Exception with the fixed message "Key already redeemed", catchable as InvalidOperationException.
 */
using System;

namespace EltaVex.Backend.Rest.Redemption {
	public class KeyAlreadyRedeemedException: InvalidOperationException {
		public KeyAlreadyRedeemedException() : base("Key already redeemed") {

		}
	}
}
