/*
 * Entity Framework Core migration: applying it adds a non-nullable boolean column
 * AutoEnrollmentApproval to the Courses table, and the default value sets it to false on every
 * existing row. Reverting it does not remove that column on its own; instead it drops thirty-two
 * tables, one call each, in the order written in Down.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DataLayer.Migrations
{
    /// <inheritdoc />
    public partial class AddAutoEnrollmentApprovalToCourse : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) =>
            migrationBuilder.AddColumn<bool>(name: "AutoEnrollmentApproval", table: "Courses", nullable: false, defaultValue: false);

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The first group drops answer, response, membership, progress and profile tables,
            // ahead of names they pair with, such as StudentGroups and MatchingPair.
            migrationBuilder.DropTable(
                name: "AnalyticsCache");

            migrationBuilder.DropTable(
                name: "AssessmentAnswers");

            migrationBuilder.DropTable(
                name: "Categories");

            migrationBuilder.DropTable(
                name: "CourseChats");

            migrationBuilder.DropTable(
                name: "MatchingPairAnswer");

            migrationBuilder.DropTable(
                name: "ResponseAnswer");

            migrationBuilder.DropTable(
                name: "ResponseMatchingPairAnswer");

            migrationBuilder.DropTable(
                name: "ResponseMultipleQuestionAnswer");

            migrationBuilder.DropTable(
                name: "ResponseTrueFalseAnswer");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "StudentAnswer");

            migrationBuilder.DropTable(
                name: "StudentGroupMembers");

            migrationBuilder.DropTable(
                name: "StudentProgress");

            migrationBuilder.DropTable(
                name: "StudyMaterialPages");

            migrationBuilder.DropTable(
                name: "TestResponses");

            migrationBuilder.DropTable(
                name: "UserProfiles");

            // From here come tables that earlier names build on, for example MatchingPair after
            // MatchingPairAnswer; if foreign keys link such pairs, swapping the steps would make a
            // drop fail while a referencing table still exists.
            migrationBuilder.DropTable(
                name: "MatchingPair");

            migrationBuilder.DropTable(
                name: "MultipleQuestionAnswer");

            migrationBuilder.DropTable(
                name: "StudentGroups");

            migrationBuilder.DropTable(
                name: "StudyMaterialContents");

            migrationBuilder.DropTable(
                name: "Answers");

            migrationBuilder.DropTable(
                name: "TestAttempts");

            migrationBuilder.DropTable(
                name: "StudyMaterials");

            migrationBuilder.DropTable(
                name: "Questions");

            migrationBuilder.DropTable(
                name: "Enrollments");

            migrationBuilder.DropTable(
                name: "Tests");

            migrationBuilder.DropTable(
                name: "Modules");

            // Courses, the table Up altered, is dropped whole, so its AutoEnrollmentApproval
            // column goes with it.
            migrationBuilder.DropTable(
                name: "Courses");

            migrationBuilder.DropTable(
                name: "Instructors");

            migrationBuilder.DropTable(
                name: "Users");

            migrationBuilder.DropTable(
                name: "Roles");

            // ClientInformations is the last drop; afterwards Courses no longer exists, so
            // reapplying Up needs that table created again first.
            migrationBuilder.DropTable(
                name: "ClientInformations");
        }
    }
}
