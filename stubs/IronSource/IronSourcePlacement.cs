// Stand-in for the IronSource SDK's IronSourcePlacement (global namespace): the placement a rewarded video was
// watched for. The game reads nothing from it.
public class IronSourcePlacement
{
}
