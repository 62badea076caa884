/*
 * Empty base class that each request type in these files inherits from.
 */
namespace EltaVex.Backend.Rest {
	public class BaseRequest {
	}
}
