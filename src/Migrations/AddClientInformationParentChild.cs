/*
 * Adds a self-referencing parent/child link, a flag and a level number to the ClientInformations
 * table. Up adds three columns, indexes each of them, then adds a foreign key from the new parent
 * column back to the table's own key. Down undoes these steps in reverse order: constraint, then
 * indexes, then columns. BuildTargetModel describes the entity model as it stands once Up has run.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DataLayer.Migrations;

/// <summary>
///     Migration to add Parent-Child hierarchy to ClientInformation
/// </summary>
public partial class AddClientInformationParentChild : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is non-nullable, so the default of false is what every existing row receives
        // when the column is added.
        migrationBuilder.AddColumn<bool>(
            "IsSub",
            "ClientInformations",
            "boolean",
            nullable: false,
            defaultValue: false);

        // Nullable, so existing rows and top-level rows can hold no parent; a null here means the
        // row has no parent.
        migrationBuilder.AddColumn<Guid?>(
            "ParentBrowserId",
            "ClientInformations",
            "uuid",
            nullable: true);

        // Existing rows get level 0 from the default, since the column cannot be null.
        migrationBuilder.AddColumn<int>(
            "UserLevel",
            "ClientInformations",
            "integer",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.CreateIndex(
            name: "IX_ClientInformations_IsSub",
            table: "ClientInformations",
            column: "IsSub");

        // Indexing the foreign key column speeds up finding all children of a given parent row.
        migrationBuilder.CreateIndex(
            name: "IX_ClientInformations_ParentBrowserId",
            table: "ClientInformations",
            column: "ParentBrowserId");

        migrationBuilder.CreateIndex(
            name: "IX_ClientInformations_UserLevel",
            table: "ClientInformations",
            column: "UserLevel");

        // The foreign key points at the same table, so a row's parent must be another
        // ClientInformations row. With Restrict, deleting a row that still has children is refused
        // until those children are removed or given another parent. This step must follow the
        // AddColumn of ParentBrowserId, because the constraint needs that column to exist.
        migrationBuilder.AddForeignKey(
            name: "FK_ClientInformations_ClientInformations_ParentBrowserId",
            table: "ClientInformations",
            column: "ParentBrowserId",
            principalTable: "ClientInformations",
            principalColumn: "ClientInformationId",
            onDelete: ReferentialAction.Restrict);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The constraint is dropped first because it depends on the ParentBrowserId column and its
        // index, which are removed below.
        migrationBuilder.DropForeignKey(
            name: "FK_ClientInformations_ClientInformations_ParentBrowserId",
            table: "ClientInformations");

        migrationBuilder.DropIndex(
            name: "IX_ClientInformations_IsSub",
            table: "ClientInformations");

        migrationBuilder.DropIndex(
            name: "IX_ClientInformations_ParentBrowserId",
            table: "ClientInformations");

        migrationBuilder.DropIndex(
            name: "IX_ClientInformations_UserLevel",
            table: "ClientInformations");

        // Dropping the columns discards any parent links, flags and levels stored in them.
        migrationBuilder.DropColumn(
            name: "IsSub",
            table: "ClientInformations");

        migrationBuilder.DropColumn(
            name: "ParentBrowserId",
            table: "ClientInformations");

        migrationBuilder.DropColumn(
            name: "UserLevel",
            table: "ClientInformations");
    }

    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder
            .HasAnnotation("ProductVersion", "9.0.4")
            .HasAnnotation("Relational:MaxIdentifierLength", 63);

        MySqlModelBuilderExtensions.AutoIncrementColumns(modelBuilder);
        
        modelBuilder.Entity("DataLayer.Entities.ClientInformation", b =>
            {
                // The key is filled by the database with a random uuid when a row is inserted
                // without one.
                b.Property<Guid>("ClientInformationId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid")
                    .HasDefaultValueSql("gen_random_uuid()");

                b.Property<string>("ClientId")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("character varying(50)");

                b.Property<DateTime>("ConnectDate")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("timestamp with time zone")
                    .HasDefaultValueSql("CURRENT_TIMESTAMP");

                // Precision 9 with scale 6 allows three digits before the point and six after, so
                // -123.456789 fits.
                b.Property<decimal>("Latitude")
                    .HasPrecision(9, 6)
                    .HasColumnType("numeric(9,6)");

                b.Property<decimal>("Longitude")
                    .HasPrecision(9, 6)
                    .HasColumnType("numeric(9,6)");

                b.Property<string>("Os")
                    .IsRequired()
                    .HasMaxLength(50)
                    .HasColumnType("character varying(50)");

                b.Property<Guid>("TaikhoanId")
                    .HasColumnType("uuid");

                // With ValueGeneratedOnAdd and a default, EF leaves the value to the database when
                // the property holds the CLR default on insert.
                b.Property<bool>("IsSub")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("boolean")
                    .HasDefaultValue(false);

                b.Property<Guid?>("ParentBrowserId")
                    .HasColumnType("uuid");

                b.Property<int>("UserLevel")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("integer")
                    .HasDefaultValue(0);

                b.HasKey("ClientInformationId");

                b.HasIndex("IsSub");

                b.HasIndex("ParentBrowserId");

                b.HasIndex("UserLevel");

                b.ToTable("ClientInformations");
            });

        modelBuilder.Entity("DataLayer.Entities.ClientInformation", b =>
            {
                // Each row has at most one ParentBrowser, and each parent can have many
                // SubBrowsers. IsRequired(false) matches the nullable column, and Restrict matches
                // the delete rule in Up.
                b.HasOne("DataLayer.Entities.ClientInformation", "ParentBrowser")
                    .WithMany("SubBrowsers")
                    .HasForeignKey("ParentBrowserId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired(false);

                b.Navigation("ParentBrowser");
            });

        modelBuilder.Entity("DataLayer.Entities.ClientInformation", b =>
            {
                // This is the inverse navigation of ParentBrowser, listing the children of a row.
                b.Navigation("SubBrowsers");
            });
#pragma warning restore 612, 618
    }
}
