/*
 * Opens the blog's SQLite store named by the ConnectionString setting, with one table set per
 * model. Each service builds its own context over the same file.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;

namespace LordetixTechnologies.BloggerDotCore
{
    public class BlogContext : DbContext
    {
        readonly IConfiguration _Configuration;

        public DbSet<Label> Labels { get; set; }
        public DbSet<Post> Posts { get; set; }
        public DbSet<Page> Pages { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Mail> Mails { get; set; }
        public DbSet<Subscriber> Subscribers { get; set; }
        public DbSet<FileModel> Files { get; set; }

        public BlogContext(IConfiguration configuration)
        {
            _Configuration = configuration;
            // Builds the schema only when the database is absent, so an existing file keeps its
            // old tables.
            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_Configuration["ConnectionString"].ToString());
        }
    }
}
