/*
 * Defines six exception types for account operations. Each is an InvalidOperationException
 * subclass whose only constructor takes no arguments and passes a fixed message to the base.
 * Handlers can catch each failure by its concrete type, or catch all of them together as
 * InvalidOperationException. Beyond the type and the message, no email, token or other context
 * travels with the exception.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class AccountAlreadyExistsException : System.InvalidOperationException {
        public AccountAlreadyExistsException() :
            base("Account already exists")
                { }
    }

    public class InvalidAuthTokenStringException : System.InvalidOperationException {
        public InvalidAuthTokenStringException() :
            base("Invalid auth token string")
                { }
    }

    public class InvalidCredentialsException : System.InvalidOperationException {
        public InvalidCredentialsException() :
            base("Invalid credentials")
                { }
    }

    public class InvalidEmailException : System.InvalidOperationException {
        public InvalidEmailException() :
            base("Invalid email")
                { }
    }

    public class InvalidNewPasswordException : System.InvalidOperationException {
        public InvalidNewPasswordException() :
            base("Invalid new password")
                { }
    }

    public class InvalidPasswordException : System.InvalidOperationException {
        public InvalidPasswordException() :
            base("Invalid password")
                { }
    }
}
