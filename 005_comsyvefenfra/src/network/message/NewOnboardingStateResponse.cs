/*
 * Empty acknowledgement of an onboarding state change, so base response handling applies.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.network.message
{
    public class NewOnboardingStateResponse : Response
    {
        public NewOnboardingStateResponse()
        {
        }
    }
}
