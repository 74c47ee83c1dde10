/*
 * The services that an ISecurityFactory hands out. Nothing in the library calls a member of them.
 */
namespace System.Securities
{
    public interface IApplicationService { }

    public interface IUserService { }

    public interface IRoleService { }

    public interface ITokenAccessService { }
}
