using DataLayer;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;

#nullable disable

namespace DataLayer.Migrations
{
    [DbContext(typeof(OnlineEducationContext))]
    [Migration("20260407073357_AddClientInformationParentChild")]
    partial class AddClientInformationParentChild
    {
    }
}
