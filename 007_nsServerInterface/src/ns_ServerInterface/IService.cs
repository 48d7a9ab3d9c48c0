/*
 * Base contract for services that handle a request, a response and a request-type string.
 */
namespace ns_ServerInterface
{
    public abstract class IService
    {
        public abstract void process_request(IServiceRequest request, IServiceResponse response, string strRequestType);
    }
}
