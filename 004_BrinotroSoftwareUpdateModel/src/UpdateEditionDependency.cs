using System;

namespace Brinotro.SoftwareUpdate.Model
{
    /// <summary>
    /// Stores a project to project dependency.
    /// </summary>
    public class UpdateEditionDependency
    {
        /// <summary>
        /// These fields are set only in the constructors, so an instance never changes after
        /// construction and its hash code stays stable.
        /// </summary>
        private Guid _editionGuid;
        private string _projectName;
        private Version _editionVersion;
        private DateTime _editionDate;
        private VersionCheckType _versionCheckType;

        /// <summary>
        /// Creates a instance that will validate a project by its versioning.
        /// </summary>
        /// <param name="projectName">a short name for the project</param>
        /// <param name="editionGuid">the edition guid reference for the project</param>
        /// <param name="editionVersion">the version this edition of the project is valid in</param>
        public UpdateEditionDependency(string projectName, Guid editionGuid, Version editionVersion)
        {
            _projectName = projectName;
            _editionGuid = editionGuid;
            _editionVersion = editionVersion;
            // The date is not compared for a version check, so MinValue here never affects
            // equality.
            _editionDate = DateTime.MinValue;
            _versionCheckType = VersionCheckType.Version;
        }

        /// <summary>
        /// Creates a instance that will validate a project by its build date.
        /// </summary>
        /// <param name="projectName">a short name for the project</param>
        /// <param name="editionGuid">the edition guid reference for the project</param>
        /// <param name="editionDate">the date this edition of the project is valid in</param>
        public UpdateEditionDependency(string projectName, Guid editionGuid, DateTime editionDate)
        {
            _projectName = projectName;
            _editionGuid = editionGuid;
            // The version is not compared for a date check.
            _editionVersion = new Version();
            _editionDate = editionDate;
            _versionCheckType = VersionCheckType.Date;
        }

        /// <summary>
        /// The check kind is copied from the edition, so either kind can come from this
        /// constructor.
        /// </summary>
        public UpdateEditionDependency(UpdateProjectEdition edition)
        {
            _editionGuid = edition.Guid;
            _projectName = edition.ProjectName;
            _editionVersion = edition.Version;
            _editionDate = edition.Date;
            _versionCheckType = edition.VersionCheckType;
        }

        /// <summary>
        /// The short name for the project that is dependent on.
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
        }

        /// <summary>
        /// The guid reference for the edition of the project that is valid.
        /// </summary>
        public Guid EditionGuid
        {
            get { return _editionGuid; }
        }

        /// <summary>
        /// The version that must be updated to in order to satisfy the project's dependency.
        /// </summary>
        public Version EditionVersion
        {
            get { return _editionVersion; }
        }

        /// <summary>
        /// The date that must be updated to in order to satisfy the project's dependency.
        /// </summary>
        public DateTime EditionDate
        {
            get { return _editionDate; }
        }

        /// <summary>
        /// Type of project dependency.
        /// </summary>
        public VersionCheckType VersionCheckType
        {
            get { return _versionCheckType; }
        }

        /// <summary>
        /// Compares whether two depenendency instances are equal to each other.
        /// </summary>
        /// <param name="dependencyA">the first instance of this type to compare</param>
        /// <param name="dependencyB">the second instance of this type to compare</param>
        /// <returns>true if both instances are equal</returns>
        public static bool operator ==(UpdateEditionDependency dependencyA, UpdateEditionDependency dependencyB)
        {
            // ReferenceEquals avoids calling this operator again, and makes two nulls equal.
            if (ReferenceEquals(dependencyA, dependencyB))
                return true;
            if (ReferenceEquals(dependencyA, null) || ReferenceEquals(dependencyB, null))
                return false;
            // The edition guid takes no part here, so dependencies with different guids but the
            // same project, check kind and version or date compare equal. Only the field matching
            // the check kind is compared. A kind other than Date or Version never compares equal
            // unless both sides are the same instance.
            return dependencyA.ProjectName == dependencyB.ProjectName && 
                   dependencyA.VersionCheckType == dependencyB.VersionCheckType &&
                   ((dependencyA.VersionCheckType == VersionCheckType.Date && dependencyA.EditionDate == dependencyB.EditionDate) ||
                    (dependencyA.VersionCheckType == VersionCheckType.Version && dependencyA.EditionVersion == dependencyB.EditionVersion));
        }

        /// <summary>
        /// Compares whether two depenendency instances are not equal to each other.
        /// </summary>
        /// <param name="dependencyA">the first instance of this type to compare</param>
        /// <param name="dependencyB">the second instance of this type to compare</param>
        /// <returns>true if both instances are not equal</returns>
        public static bool operator !=(UpdateEditionDependency dependencyA, UpdateEditionDependency dependencyB)
        {
            // Negating the == operator keeps null handling the same in both operators.
            return dependencyA == dependencyB == false;
        }

        /// <summary>
        /// Compares whether this instance and an object are equal to each other.
        /// </summary>
        /// <param name="obj">the object to compare against this object</param>
        /// <returns>true if both the instance and the object are equal to each other</returns>
        public override bool Equals(object obj)
        {
            // A null or a different type gives false before the cast; the comparison then goes
            // through the == operator.
            return obj is UpdateEditionDependency && (UpdateEditionDependency)obj == this;
        }

        /// <summary>
        /// A hash code for this instance.
        /// </summary>
        /// <returns>an integer value built from the project name and the date or version that is compared</returns>
        public override int GetHashCode()
        {
            // The project name and the field that the check kind compares are combined, as in ==;
            // the guid is left out.
            return _projectName.GetHashCode() ^ (_versionCheckType == VersionCheckType.Date ? _editionDate.GetHashCode() : _editionVersion.GetHashCode());
        }
    }
}
