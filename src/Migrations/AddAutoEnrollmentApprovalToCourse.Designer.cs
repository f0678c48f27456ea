using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using DataLayer;

#nullable disable

namespace DataLayer.Migrations
{
    [DbContext(typeof(OnlineEducationContext))]
    [Migration("20260327074136_AddAutoEnrollmentApprovalToCourse")]
    public partial class AddAutoEnrollmentApprovalToCourse : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, so this public parameterless constructor must
        /// remain.
        /// </summary>
        public AddAutoEnrollmentApprovalToCourse()
        {
        }
    }
}
