/*
 * Builds a MauiDataContext for Entity Framework Core design-time tooling, choosing a SQLite
 * database path by operating system and constructing the context for the product name.
 */
using System;
using welvorix.avalonia;
using welvorix.core;
using Avalonia.Logging;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using welvorix.services.interfaces;

// this is a dummy factory class for generating the required migration code

namespace welvorix.dbcontext
{
    public class MauiDataContextFactory : IDesignTimeDbContextFactory<MauiDataContext>
    {
        /// <summary>
        /// Both the database path lookup and the context constructor receive this value.
        /// </summary>
        public String ProductName = "SessionCloud";

        public MauiDataContext CreateDbContext(String[] args)
        {
            var op = new DbContextOptionsBuilder<MauiDataContext>();

            String dbPath;
            // Windows, macOS, Linux and iOS take their path from DbConstants.DatabasePath; any
            // other platform uses a relative sqlite.db3 file.
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux() || OperatingSystem.IsIOS())
                dbPath = DbConstants.DatabasePath(ProductName);
            else
                dbPath = "sqlite.db3";

            op.UseSqlite("Data Source=" + dbPath);

            return new MauiDataContext(ProductName);
        }
    }
}
