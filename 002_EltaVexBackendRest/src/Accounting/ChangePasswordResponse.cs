/*
 * Adds no fields, so any outcome travels in the inherited error string.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class ChangePasswordResponse : BaseResponse {
    }
}
