/*
 * Stores and loads blogs, their categories, their users and their posts in an embedded Firebird
 * database file whose path is given to the constructor. Every method builds a new connection from
 * the one connection-string builder set up in the constructor, runs its commands, shows any
 * exception in a message box and closes and disposes the connection in finally, so no connection
 * is shared between calls. Read methods fill objects the caller passes in and return true on
 * success or false after an error was shown, while write methods return nothing. CreateDatabase
 * deletes any existing file and builds the tables from a script, so it must run before the other
 * methods can work on a new file. Columns are read by position, so the table layout from that
 * script and the indexes used here must match.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Security.Principal;
using System.Security.Permissions;
using System.Windows.Forms;
using CookComputing.XmlRpc;
using FirebirdSql.Data.FirebirdClient;
using System.Resources;
using System.Collections.Generic;
using System.Reflection;
using FirebirdSql.Data.Isql;

namespace Ixraro
{
    public class IxraroBase
    {
        /// <summary>
        /// Path of the database file; it is used as the Database setting and is the file that
        /// CreateDatabase deletes and recreates.
        /// </summary>
        private string BasePath;
        /// <summary>
        /// Connection settings built once in the constructor and read by every method, which each
        /// open their own connection from Sb.ConnectionString.
        /// </summary>
        private FbConnectionStringBuilder Sb = null;
        public IxraroBase( string basePath )
        {
            BasePath = basePath;
            Sb = new FbConnectionStringBuilder();
            Sb.Add( "User", "SYSDBA" );
            Sb.Add( "Password", "masterkey" );
            Sb.Add( "Database", BasePath );
            // The embedded server type makes the provider open the database file inside this
            // process instead of connecting to a separate server.
            Sb.ServerType = FbServerType.Embedded;
            // Without pooling each connection detaches when it is closed; pooled embedded
            // attachments left to be detached at process exit hang the exit.
            Sb.Pooling = false;
        }
        /// <summary>
        /// Returns the number of posts stored for BlogId, or -1 if opening or querying failed (the
        /// error is shown first).
        /// </summary>
        public int GetBlogItemCount( string BlogId )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            int res = -1;
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                comm.CommandText = "select count(*) from BlogItems where BlogId=@BlogId";
                comm.Parameters.AddWithValue( "@BlogId", BlogId );
                res = Convert.ToInt32( comm.ExecuteScalar() );
            }
            catch ( Exception e )
            {
                MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();

            }
            return res;
        }

        /// <summary>
        /// Replaces the contents of UserBlogs with every blog whose Bloguser column equals
        /// username, reading only columns 0 to 6 by position; the RSS and table-of-contents
        /// settings are not read here, and ReadBlog loads them for a single blog.
        /// </summary>
        public bool ReadUserBlogs( string username, ref LinkedList<BlogInfo> UserBlogs )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                comm.CommandText = "select * from Blogs where Bloguser=@User";
                comm.Parameters.AddWithValue( "@User", username );
                FbDataReader res = comm.ExecuteReader();
                // The list is cleared only after the query has run, so a failure to connect or
                // execute leaves the caller's list as it was, while a failure during reading
                // leaves it partly filled.
                UserBlogs.Clear();
                while ( res.Read() )
                {
                    BlogInfo P = new BlogInfo();
                    P.Id = res.GetString( 0 );
                    P.Name = res.GetString( 1 );
                    P.Url = res.GetString( 2 );
                    P.CSS = res.GetString( 3 );
                    P.User = res.GetString( 4 );
                    P.Password = res.GetString( 5 );
                    // Flags are stored as integers; any nonzero value maps to true.
                    P.LinkInstalled = ( res.GetInt32( 6 ) == 0 ? false : true );
                    UserBlogs.AddLast( P );
                }
                return true;
            }
            catch ( Exception e )
            {
                MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();

            }
            return false;
        }

        /// <summary>
        /// Fills BlogUsers with one entry per distinct pair of user name and password across all
        /// blogs, sorted by user name; a user stored with two different passwords on two blogs
        /// appears twice.
        /// </summary>
        public bool ReadUsers( ref LinkedList<BlogUser> BlogUsers )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                comm.CommandText = "select distinct bloguser,blogpassword from Blogs order by bloguser";
                FbDataReader res = comm.ExecuteReader();
                BlogUsers.Clear();
                while ( res.Read() )
                {
                    BlogUser P = new BlogUser();
                    P.Username = res.GetString( 0 );
                    P.Password = res.GetString( 1 );
                    BlogUsers.AddLast( P );
                }
                return true;
            }
            catch ( Exception e )
            {
                MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();

            }
            return false;
        }

        /// <summary>
        /// Appends at most Max of the blog's posts, newest ItemDate first, through Blog.AddItem;
        /// items the blog already holds are not cleared here, so loading twice into the same object
        /// adds the rows again.
        /// </summary>
        public bool ReadItems( BlogInfo Blog, int Max )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                // Max is placed straight into Firebird's FIRST clause, so Max = 20 gives "select
                // first 20 * from BlogItems ..."; being an int, only digits and a sign can reach
                // the SQL text.
                comm.CommandText = "select first " + Max.ToString() + 
                    " * from BlogItems where BlogId=@BlogId order by ItemDate desc";
                comm.Parameters.AddWithValue( "@BlogId", Blog.Id );
                FbDataReader res = comm.ExecuteReader();
                while ( res.Read() )
                {
                    BlogItem P = new BlogItem();
                    P.Uid = res.GetInt32( 0 );
                    P.Id = res.GetString( 1 );
                    P.Category = res.GetString( 2 );
                    P.Author = res.GetString( 3 );
                    P.Description = res.GetString( 4 );
                    P.Title = res.GetString( 5 );
                    // Index 6 is not read; indexes 7 and 8 supply the creation date and the
                    // Changed flag.
                    P.DateCreated = ( res.GetDateTime( 7 ) ) ;
                    P.Changed = ( res.GetInt32( 8 ) == 0 ? false : true );
                    // Every loaded post is marked as not new; the stored Newrecord column is not
                    // read back.
                    P.New = false;

                    Blog.AddItem( P );
                }
                return true;
            }
            catch ( Exception e )
            {
                MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();

            }
            return false;
        }

        /// <summary>
        /// Returns true if a row for this blog and post Id has a nonzero Changed flag; it returns
        /// false when no row matches, all flags are zero, or the query failed.
        /// </summary>
        public bool IsChanged( BlogInfo Blog,BlogItem Item)
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                comm.CommandText = "select Changed from BlogItems where BlogId=@BlogId and Id=@Id";
                comm.Parameters.AddWithValue( "@BlogId", Blog.Id );
                comm.Parameters.AddWithValue( "@Id", Item.Id );
                FbDataReader res = comm.ExecuteReader();
                while ( res.Read() )
                {
                        // Returning from inside try still runs finally, so the connection is
                        // closed on this path too.
                        if ( res.GetInt32( 0 ) != 0 ) return true;
                }
            }
            catch ( Exception e )
            {
                MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();

            }
             return false;
         }

        /// <summary>
        /// Looks the blog up by CurrentBlog.Id, overwrites all sixteen stored settings on the same
        /// object and then appends its category names. It returns true only when the blog row
        /// exists; an unknown Id or an error gives false. Categories are added without clearing the
        /// list, so reading twice into one object repeats them.
        /// </summary>
        public bool ReadBlog( ref BlogInfo CurrentBlog )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand ();
                comm.CommandText = "select * from Blogs where Id=@Id";
                comm.Parameters.AddWithValue( "@Id", CurrentBlog.Id );
                FbDataReader res = comm.ExecuteReader();
                if ( res.Read() )
                {
                    CurrentBlog.Id = res.GetString( 0 );
                    CurrentBlog.Name = res.GetString( 1 );
                    CurrentBlog.Url = res.GetString( 2 );
                    CurrentBlog.CSS = res.GetString( 3 );
                    CurrentBlog.User = res.GetString( 4 );
                    CurrentBlog.Password = res.GetString( 5 );
                    CurrentBlog.LinkInstalled = ( res.GetInt32( 6 ) == 0 ? false : true );
                    CurrentBlog.GenerateRSS = ( res.GetInt32( 7 ) == 0 ? false : true );
                    CurrentBlog.GenerateToc = ( res.GetInt32( 8 ) == 0 ? false : true );
                    CurrentBlog.TocByCategory = ( res.GetInt32( 9 ) == 0 ? false : true );
                    CurrentBlog.AutoUpload = ( res.GetInt32( 10 ) == 0 ? false : true );
                    CurrentBlog.RSScount = res.GetInt32( 11 );
                    CurrentBlog.RSSBlogTitle = res.GetString( 12 );
                    CurrentBlog.RSSBlogDescription = res.GetString( 13 );
                    CurrentBlog.RSSCopyright = res.GetString( 14 );
                    CurrentBlog.RSSEmail = res.GetString( 15 );

                    // The first reader is closed before the same command runs its next query on
                    // this connection.
                    res.Close();
                    comm.CommandText = "select * from Categories where BlogId=@BlogId";
                    // Clearing removes the @Id parameter of the first query so only @BlogId is
                    // bound to the category query.
                    comm.Parameters.Clear();
                    comm.Parameters.AddWithValue( "@BlogId", CurrentBlog.Id );
                    FbDataReader cat = comm.ExecuteReader();
                    while ( cat.Read() )
                    {
                        // Only the category name is kept, taken from column index 2 of each row.
                        CurrentBlog.Categories.AddLast( cat.GetString( 2 ) );
                    }
                    cat.Close();
                    return true;
                }
            }
            catch ( Exception e )
            {
                 MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
            return false;
        }
        /// <summary>
        /// Saves a blog by Id: it counts rows with that Id to choose between insert and update,
        /// then replaces the blog's whole category set by deleting all of its categories and
        /// inserting each name in P.Categories. Errors are only shown, so the caller cannot tell
        /// whether the save succeeded.
        /// </summary>
        public void InsertUpdateBlog( BlogInfo P )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                 comm.CommandText = "select count(*) from Blogs where Id=@Id";
                comm.Parameters.AddWithValue( "@Id", P.Id );
                // A count of 0 means the Id is new and the insert text is built; any other count
                // selects the update.
                int res = Convert.ToInt32( comm.ExecuteScalar() );
                if ( res == 0 )
                {
                    // The five flags and RSScount are written into the SQL text as quoted literals
                    // such as '1', '0' or '15', while all text fields are passed as parameters.
                    comm.CommandText = "insert into Blogs " +
                    "(Id,Name,Url,Css,Bloguser,Blogpassword,LinkInstalled," +
                    "GenerateRSS,GenerateToc,TocByCategory,Autoupload,RSSCount,RSSBlogTitle,RSSBlogDescription,RSSCopyright,RSSEmail)" +
                    "values ( " +
                    "@Id," +
                    "@Name," +
                    "@Url," +
                    "@Css," +
                    "@User," +
                    "@Password,'" +
                    ( P.LinkInstalled ? "1" : "0" ) + "','" +
                    ( P.GenerateRSS ? "1" : "0" ) + "','" +
                    ( P.GenerateToc ? "1" : "0" ) + "','" +
                    ( P.TocByCategory ? "1" : "0" ) + "','" +
                    ( P.AutoUpload ? "1" : "0" ) + "','" +
                    ( P.RSScount ).ToString() + "'," +
                    "@RSSBlogTitle," +
                    "@RSSBlogDescription," +
                    "@RSSCopyright," +
                    "@RSSEmail )";
                }
                else
                {
                    comm.CommandText = "update Blogs set " +
                    "Name=@Name, " +
                    "Url=@Url, " +
                    "Css=@Css, " +
                    "Bloguser=@User, " +
                    "Blogpassword=@Password, " +
                    "LinkInstalled='" + ( P.LinkInstalled ? "1" : "0" ) + "', " +
                    "GenerateRSS='" + ( P.GenerateRSS ? "1" : "0" ) + "', " +
                    "GenerateToc='" + ( P.GenerateToc ? "1" : "0" ) + "', " +
                    "TocByCategory='" + ( P.TocByCategory ? "1" : "0" ) + "', " +
                    "Autoupload='" + ( P.AutoUpload ? "1" : "0" ) + "', " +
                    "RSSCount='" + ( P.RSScount ).ToString() + "', " +
                    "RSSBlogTitle=@RSSBlogTitle, " +
                    "RSSBlogDescription=@RSSBlogDescription, " +
                    "RSSCopyright=@RSSCopyright, " +
                    "RSSEmail=@RSSEmail " +
                    "where Id=@Id";
                }
                // These parameters serve whichever statement was chosen above; @Id is not added
                // again because the one bound for the count query is still attached and is reused
                // by both the insert and the update.
                comm.Parameters.AddWithValue( "@Name", P.Name );
                comm.Parameters.AddWithValue( "@Url", P.Url );
                comm.Parameters.AddWithValue( "@Css", P.CSS );
                comm.Parameters.AddWithValue( "@User", P.User );
                comm.Parameters.AddWithValue( "@Password", P.Password );
                comm.Parameters.AddWithValue( "@RSSBlogTitle", P.RSSBlogTitle );
                comm.Parameters.AddWithValue( "@RSSBlogDescription", P.RSSBlogDescription );
                comm.Parameters.AddWithValue( "@RSSCopyright", P.RSSCopyright );
                comm.Parameters.AddWithValue( "@RSSEmail", P.RSSEmail );
                comm.ExecuteNonQuery();

                // Deleting first makes the stored set equal P.Categories: stored {A, B} and
                // P.Categories {B, C} end as {B, C}.
                comm.Parameters.Clear();
                comm.Parameters.AddWithValue( "@BlogId", P.Id );
                comm.CommandText = "delete from Categories where BlogId=@BlogId";
                comm.ExecuteNonQuery();
                foreach ( string cat in P.Categories )
                {
                    // Parameters are cleared on every pass, because adding @BlogId and @Name again
                    // without clearing would leave duplicates on the command.
                    comm.Parameters.Clear();
                    comm.Parameters.AddWithValue( "@BlogId", P.Id );
                    comm.Parameters.AddWithValue( "@Name", cat );
                    comm.CommandText = "insert into Categories (BlogId,Name) values ( @BlogId,@Name )";
                    comm.ExecuteNonQuery();
                }
            }
            catch ( Exception e )
            {
                 MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }
        /// <summary>
        /// Deletes a post by Uid when it has no Id, otherwise by Id; the Id delete has no BlogId
        /// condition, so it removes every stored row with that Id in any blog.
        /// </summary>
        public void DeletePost( BlogItem P )
        {
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                // Only the empty string selects the Uid branch; a null Id goes to the else branch.
                if ( P.Id == "" )
                    comm.CommandText = "delete from BlogItems where Uid='" + P.Uid.ToString() + "'";
                else
                {
                    comm.CommandText = "delete from BlogItems where Id=@Id";
                    comm.Parameters.AddWithValue( "@Id", P.Id.ToString() );
                }
                comm.ExecuteNonQuery();
            }
            catch ( Exception e )
            {
                 MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }
        /// <summary>
        /// Saves a post for BlogId. It looks for an existing row by Uid when Uid is nonzero, else
        /// by BlogId and Id when Id is not empty, else treats the post as new. With no match it
        /// inserts a row with a fresh Uid from the generator and writes that Uid back to P, which
        /// is why P is passed by ref; otherwise it updates the matched row.
        /// </summary>
        public void InsertUpdatePost( ref BlogItem P,string BlogId )
        {
            bool create = false;
            // The date is written as literal text in this format, so fractions of a second are
            // dropped and the value is stored as seen in local time.
            string varDate = P.DateCreated.ToString( "yyyy-MM-dd HH:mm:ss" );
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                conn.Open();
                FbCommand comm = conn.CreateCommand();
                // Uid 0 marks a post that has never been stored.
                if ( P.Uid != 0 )
                     comm.CommandText = "select count(*) from BlogItems where Uid='" + P.Uid.ToString() + "'";
                else
                    if ( P.Id != "" )
                    {
                        comm.CommandText = "select count(*) from BlogItems where BlogId=@BlogId and Id=@Id";
                        comm.Parameters.AddWithValue( "@BlogId", BlogId );
                        comm.Parameters.AddWithValue( "@Id", P.Id );
                    }
                    else
                        create = true;

                int res = 0;
                // When create is true no lookup runs and res stays 0, which sends the post to the
                // insert branch.
                if ( !create ) res = Convert.ToInt32( comm.ExecuteScalar() );
                // Clearing drops the lookup's @BlogId and @Id so the insert or update can bind its
                // own set without duplicates.
                comm.Parameters.Clear();
                if ( res == 0 )
                {
                     // gen_id(gen_blogitem_id, 1) advances the generator by one and uses the new
                     // value as the row's Uid.
                     comm.CommandText = "insert into BlogItems (Uid,Id,Category,Author,Description,Title,BlogId,ItemDate,Changed,Newrecord)" +
                     "values ( " + " gen_id(gen_blogitem_id, 1)," +
                     "@Id," +
                     "@Category," +
                     "@Author," +
                     "@Description," +
                     "@Title," +
                     "@BlogId," +
                     "'" + varDate + "'," +
                     "'" + ( P.Changed ? "1" : "0" ) + "'," +
                     "'" + ( P.New ? "1" : "0" ) + "')";
                    comm.Parameters.AddWithValue( "@Id", P.Id );
                    comm.Parameters.AddWithValue( "@Category", P.Category );
                    comm.Parameters.AddWithValue( "@Author", P.Author );
                    comm.Parameters.AddWithValue( "@Description", P.Description );
                    comm.Parameters.AddWithValue( "@Title", P.Title );
                    comm.Parameters.AddWithValue( "@BlogId", BlogId );
                    comm.ExecuteNonQuery();
                    comm.Parameters.Clear();
                    // A step of 0 reads the generator's current value without advancing it, which
                    // gives the Uid just assigned by the insert.
                    comm.CommandText = "SELECT gen_id(gen_blogitem_id, 0) from rdb$Database"; 
                    var res2 = comm.ExecuteScalar();
                    // The scalar is converted through its text form, so it parses the same
                    // whatever numeric type the provider returns.
                    P.Uid = int.Parse( res2.ToString() );
                }
                else
                {
                    // The Uid update also rewrites Id, so a row stored before it had an Id can
                    // receive one later.
                    if ( P.Uid != 0 )
                    {
                        comm.CommandText = "update BlogItems set " +
                           "Id=@Id," +
                           "Category=@Category," +
                           "Author=@Author," +
                           "Description=@Description," +
                           "Title=@Title," +
                           "ItemDate='" + varDate + "'," +
                           "Changed='" + ( P.Changed ? "1" : "0" ) + "'," +
                           "Newrecord='" + ( P.New ? "1" : "0" ) + "'" +
                           " where Uid='" + P.Uid + "'";
                        comm.Parameters.AddWithValue( "@Id", P.Id );
                        comm.Parameters.AddWithValue( "@Category", P.Category );
                        comm.Parameters.AddWithValue( "@Author", P.Author );
                        comm.Parameters.AddWithValue( "@Description", P.Description );
                        comm.Parameters.AddWithValue( "@Title", P.Title );
                        comm.ExecuteNonQuery();
                    }
                    else
                        if ( P.Id != "" )
                        {
                            // This update matches on BlogId and Id, as the lookup above does.
                            comm.CommandText = "update BlogItems set " +
                        "Category=@Category," +
                        "Author=@Author," +
                        "Description=@Description," +
                        "Title=@Title," +
                        "ItemDate='" + varDate + "'," +
                        "Changed='" + ( P.Changed ? "1" : "0" ) + "'," +
                        "Newrecord='" + ( P.New ? "1" : "0" ) + "'" +
                        " where Id=@Id and BlogId=@BlogId" ;
                            comm.Parameters.AddWithValue( "@Category", P.Category );
                            comm.Parameters.AddWithValue( "@Author", P.Author );
                            comm.Parameters.AddWithValue( "@Description", P.Description );
                            comm.Parameters.AddWithValue( "@Title", P.Title );
                            comm.Parameters.AddWithValue( "@Id", P.Id );
                            comm.Parameters.AddWithValue( "@BlogId", BlogId );
                            comm.ExecuteNonQuery();
                        }
                }
            }
            catch ( Exception e )
            {
                 MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Deletes any file at BasePath, creates an empty database there and runs every statement
        /// of ixraro.sql from the executable's directory against it. The delete and create run
        /// before the try block, so their exceptions reach the caller instead of a message box.
        /// </summary>
        public void CreateDatabase()
        {
            System.IO.File.Delete(BasePath);
            FbConnection.CreateDatabase( Sb.ConnectionString );
            FbConnection conn = new FbConnection( Sb.ConnectionString );
            try
            {
                // The script is located next to the assembly's first module, not in the current
                // working directory.
                string executingPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                FbScript script = FbScript.LoadFromFile( executingPath + "\\ixraro.sql" );
                // Parse splits the script into single statements in Results, which are queued in
                // order and run as one batch by Execute.
                script.Parse();
                FbBatchExecution fbexec = new FbBatchExecution( conn );
                foreach ( FbStatement t in script.Results )
                   fbexec.Statements.Add( t );
                fbexec.Execute( true );
            }
            catch(Exception e)
            {
                 MessageBox.Show( "Error: " + e.Message );
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }
    }
}
