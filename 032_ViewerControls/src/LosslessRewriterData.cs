/*
 * Carries the inputs for one lossless rewrite job, which either rotates a set of files or rewrites
 * their notes fields, depending on which constructor is used. Each constructor sets Action and
 * only the fields that job needs. The rest keep their defaults: for a notes job PathsOutput is
 * null and Clockwise is false, and for a rotation all five text properties are null. Every value
 * is read-only after construction except the public message field.
 */
using System;
using System.Xml.Serialization;

namespace ViewerControls
{
    /// <summary>
    /// Provides data for the LosslessRewriter tool.
    /// </summary>
    public sealed class LosslessRewriterData
    {
        /// <summary>
        /// Fixed by the constructor, and tells a reader which group of properties holds meaningful
        /// values.
        /// </summary>
        private LosslessRewriterAction action;
        public LosslessRewriterAction Action
        {
            get { return this.action; }
        }

        private string[] pathsInput;
        public string[] PathsInput
        {
            get { return this.pathsInput; }
        }

        private string[] pathsOutput;
        public string[] PathsOutput
        {
            get { return this.pathsOutput; }
        }

        private bool clockwise;
        public bool Clockwise
        {
            get { return this.clockwise; }
        }

        private string title;
        public string Title
        {
            get { return this.title; }
        }
        private string subject;
        public string Subject
        {
            get { return this.subject; }
        }
        private string author;
        public string Author
        {
            get { return this.author; }
        }
        private string keywords;
        public string Keywords
        {
            get { return this.keywords; }
        }
        private string comment;
        public string Comment
        {
            get { return this.comment; }
        }

        /// <summary>
        /// The only member writable after construction; it starts as an empty string rather than
        /// null.
        /// </summary>
        public string message = string.Empty;

        /// <summary>
        /// Creates a new LosslessRewriterData instance to be used for lossless rotation/flipping.
        /// </summary>
        public LosslessRewriterData(string[] pathsInput, string[] pathsOutput, bool clockwise)
        {
            this.action = LosslessRewriterAction.Rotate;
            this.pathsInput = pathsInput;
            this.pathsOutput = pathsOutput;
            this.clockwise = clockwise;
        }

        /// <summary>
        /// Creates a new LosslessRewriterData instance to be used for EXIF notes modification.
        /// </summary>
        public LosslessRewriterData(string[] pathsInput, string title, string subject, string author, string keywords, string comment)
        {
            this.action = LosslessRewriterAction.Notes;
            this.pathsInput = pathsInput;
            this.title = title;
            this.subject = subject;
            this.author = author;
            this.keywords = keywords;
            this.comment = comment;
        }
    }
}
