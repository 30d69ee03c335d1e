// Replacement for the maker's SeltaVel.Core.Id and SeltaVel.Core.Returns: identities and team returns, written from their callers.
using SeltaVel.Core.Id;

namespace SeltaVel.Core.Id
{
    public readonly record struct ObjectId(int Value)
    {
        public static readonly ObjectId NoLinkage = default;
    }
}

namespace SeltaVel.Core.Returns
{
    public interface ITeamReturn
    {
        ObjectId Team { get; }

        void CleanUp();
    }
}

namespace SeltaVel.Core.Returns.Teams
{
    public class TeamReturnConstant : ITeamReturn
    {
        public TeamReturnConstant(ObjectId team)
        {
            Team = team;
        }

        public ObjectId Team { get; }

        public void CleanUp()
        {
        }
    }
}
