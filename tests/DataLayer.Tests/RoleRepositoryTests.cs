/*
 * Checks that deleting a role drops it from the list of all roles, while lookup by name still
 * returns it, marked inactive.
 */
using DataLayer.Services;
using Models;

namespace DataLayer.Tests;

public class RoleRepositoryTests : TestDb
{
    [Fact]
    public async Task Lists_only_active_roles_while_a_deleted_role_is_still_found_by_name()
    {
        var roles = new RoleRepository(Context, Log<RoleRepository>());
        // A unique name keeps the name lookup to this one role.
        var role = await roles.AddAsync(new Role { Name = Unique("role"), Description = "Can teach" });
        Assert.Contains(await roles.GetAllAsync(), r => r.Id == role.Id);

        Assert.True(await roles.DeleteAsync(role.Id));

        Assert.DoesNotContain(await roles.GetAllAsync(), r => r.Id == role.Id);
        Assert.False(Assert.Single(await roles.GetByNameAsync(role.Name)).IsActive);
    }
}
