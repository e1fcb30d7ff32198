using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace welvorix.avalonia
{
    public partial class init : Migration
    {
        /// <summary>
        /// EF Core creates migrations through reflection, which needs a public parameterless
        /// constructor.
        /// </summary>
        public init()
        {
        }
    }
}
