// Stand-in for iFruitAddon2: a phone whose contacts answer the calls that the player places
// through the script host (`call NAME`).
using System;
using System.Collections.Generic;
using System.Linq;

namespace iFruitAddon2
{
    public enum ContactIcon { Ashley, Trevor }

    public delegate void ContactAnsweredEvent(iFruitContact contact);

    public class iFruitContact
    {
        public iFruitContact(string name) { Name = name; }

        public string Name { get; }
        public bool Active { get; set; }
        public ContactIcon Icon { get; set; }

        public event ContactAnsweredEvent Answered;

        internal void Answer() => Answered?.Invoke(this);
    }

    public class CustomiFruit
    {
        /// <summary>Every phone made, for the host's state; the call the player placed and nobody has taken yet.</summary>
        internal static readonly List<CustomiFruit> Phones = new List<CustomiFruit>();
        internal static string PendingCall;

        public CustomiFruit() { Phones.Add(this); }

        public List<iFruitContact> Contacts { get; } = new List<iFruitContact>();

        /// <summary>Answers the call that the player placed, or tells that nobody answers it.</summary>
        public void Update()
        {
            if (PendingCall == null) return;
            string name = PendingCall;
            PendingCall = null;
            iFruitContact contact = Contacts.FirstOrDefault(c => c.Active && c.Name == name);
            if (contact != null) contact.Answer();
            else Console.WriteLine("[phone] " + name + ": no answer");
        }
    }
}
