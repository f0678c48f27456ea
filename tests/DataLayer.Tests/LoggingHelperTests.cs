/*
 * Checks the logging serializer: null gives the text null, and a user whose role lists that same
 * user back is written with camel-case names, without its null phone number, and without the error
 * text.
 */
using DataLayer.Utilities;
using Models;

namespace DataLayer.Tests;

public class LoggingHelperTests
{
    [Fact]
    public void Serialises_null_camel_case_without_nulls_and_an_entity_graph_that_refers_back_to_itself()
    {
        Assert.Equal("null", LoggingHelper.SerializeForLogging<User?>(null));

        var role = new Role { Name = "Student" };
        var user = new User { UserName = "ada", Role = role };
        role.Users.Add(user);
        var json = LoggingHelper.SerializeForLogging(user);

        Assert.Contains("\"userName\":\"ada\"", json);
        Assert.Contains("\"role\":{", json);
        Assert.DoesNotContain("phoneNumber", json);
        Assert.DoesNotContain("Serialization Error", json);
    }
}
