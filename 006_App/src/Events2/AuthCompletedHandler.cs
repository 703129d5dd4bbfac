using Authentication2;

namespace Events2
{
    internal delegate void AuthCompletedHandler(RequestState state);
}
