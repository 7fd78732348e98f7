/*
 * Declares the callback type that receives an AmazonCognitoIdentityResult for a given response
 * type.
 */
namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<TResponse>(AmazonCognitoIdentityResult<TResponse> result); 
}
