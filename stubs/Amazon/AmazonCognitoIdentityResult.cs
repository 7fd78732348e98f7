// Stands in for the AWS Unity SDK's Amazon.CognitoIdentity.AmazonCognitoIdentityResult<TResponse>
// (the result handed to an AmazonCognitoIdentityCallback); src only names the type.
namespace Amazon.CognitoIdentity {

public class AmazonCognitoIdentityResult<TResponse> {
}
}
