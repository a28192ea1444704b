// Stand-in for Todoist.Net (the Todoist service): accounts come from accounts.json beside it;
// each account's projects and items are kept in a file under the app data folder, written on
// CommitAsync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Todoist.Net.Models;
using Xamarin.Essentials;

namespace Todoist.Net.Models
{
    public struct ComplexId : IEquatable<ComplexId>
    {
        public ComplexId(long id)
        {
            PersistentId = id;
        }

        public long PersistentId { get; set; }
        public bool Equals(ComplexId other) => PersistentId == other.PersistentId;
        public override bool Equals(object obj) => obj is ComplexId id && Equals(id);
        public override int GetHashCode() => PersistentId.GetHashCode();
        public override string ToString() => PersistentId.ToString();
    }

    public class Project
    {
        public Project(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public ComplexId Id { get; set; }
    }

    public class DueDate
    {
        public DueDate(DateTime date, bool isFullDay, string timezone)
        {
            Date = date;
            IsFullDay = isFullDay;
            Timezone = timezone;
        }

        public DateTime Date { get; set; }
        public bool IsFullDay { get; set; }
        public string Timezone { get; set; }
    }

    public class Item
    {
        public Item(string content, ComplexId projectId)
        {
            Content = content;
            ProjectId = projectId;
        }

        public ComplexId Id { get; set; }
        public string Content { get; set; }
        public ComplexId ProjectId { get; set; }
        public DueDate DueDate { get; set; }
    }
}

namespace Todoist.Net
{
    /// <summary>What one account holds, as kept in its file.</summary>
    class AccountData
    {
        public List<Project> Projects { get; set; } = new List<Project>();
        public List<Item> Items { get; set; } = new List<Item>();

        /// <summary>
        /// Ids come from this file, not from a server. The next id is the largest project or item
        /// id plus one, and projects and items share one sequence. An empty account gives 1; ids 3
        /// and 7 give 8.
        /// </summary>
        public long NextId() => Projects.Select(p => p.Id.PersistentId).Concat(Items.Select(i => i.Id.PersistentId)).DefaultIfEmpty(0).Max() + 1;
    }

    class Account
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    public interface ITodoistClient
    {
        IProjectsService Projects { get; }
        ITransaction CreateTransaction();
    }

    public interface IProjectsService
    {
        Task<IEnumerable<Project>> GetAsync();
        Task<ComplexId> AddAsync(Project project);
    }

    public interface IItemsCommandService
    {
        Task<ComplexId> AddAsync(Item item);
    }

    public interface ITransaction
    {
        IItemsCommandService Items { get; }
        Task CommitAsync();
    }

    public class TodoistTokenlessClient
    {
        /// <summary>Signs in an account of accounts.json; a wrong e-mail or password throws.</summary>
        public Task<ITodoistClient> LoginAsync(string email, string password)
        {
            using (var stream = typeof(TodoistTokenlessClient).GetTypeInfo().Assembly.GetManifestResourceStream("Todoist.Net.accounts.json"))
            using (var reader = new StreamReader(stream))
            {
                var accounts = JsonConvert.DeserializeObject<List<Account>>(reader.ReadToEnd());
                if (!accounts.Any(a => a.email == email && a.password == password))
                {
                    throw new System.Net.Http.HttpRequestException("Todoist login failed: wrong e-mail or password");
                }
            }
            return Task.FromResult<ITodoistClient>(new TodoistClient(email));
        }
    }

    class TodoistClient : ITodoistClient, IProjectsService
    {
        readonly string path;

        public TodoistClient(string email)
        {
            path = Path.Combine(FileSystem.AppDataDirectory, "todoist-" + email + ".json");
        }

        public IProjectsService Projects => this;

        internal AccountData Load() => File.Exists(path) ? JsonConvert.DeserializeObject<AccountData>(File.ReadAllText(path)) : new AccountData();

        internal void Save(AccountData data) => File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));

        public Task<IEnumerable<Project>> GetAsync() => Task.FromResult<IEnumerable<Project>>(Load().Projects);

        public Task<ComplexId> AddAsync(Project project)
        {
            var data = Load();
            project.Id = new ComplexId(data.NextId());
            data.Projects.Add(project);
            Save(data);
            return Task.FromResult(project.Id);
        }

        public ITransaction CreateTransaction() => new Transaction(this);
    }

    class Transaction : ITransaction, IItemsCommandService
    {
        readonly TodoistClient client;
        readonly List<Item> queued = new List<Item>();

        public Transaction(TodoistClient client)
        {
            this.client = client;
        }

        public IItemsCommandService Items => this;

        public Task<ComplexId> AddAsync(Item item)
        {
            queued.Add(item);
            return Task.FromResult(item.Id);
        }

        public Task CommitAsync()
        {
            var data = client.Load();
            foreach (Item item in queued)
            {
                item.Id = new ComplexId(data.NextId());
                data.Items.Add(item);
            }
            client.Save(data);
            queued.Clear();
            return Task.CompletedTask;
        }
    }
}
