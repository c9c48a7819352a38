/*
 * Serializable transfer object pairing a project name with an array of cloud tags. Equals gives
 * value equality: same name, and tag arrays of equal length whose Id and Name match position by
 * position. The factory builds an instance from a portal object's name with an empty tag array.
 */
namespace TelriRa.ValriTec.WarpPlugin.Dtos
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using AutomationPortal.Api.Data;

    [Serializable]
    public sealed class CloudDeviceDto
    {
        public string ProjectName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public CloudTagDto[] CloudTags { get; set; }

        public override bool Equals(Object obj)
        {
            CloudDeviceDto b = obj as CloudDeviceDto;
            if (b == null)
            {
                return false;
            }

            if (ProjectName != b.ProjectName)
            {
                return false;
            }

            // A null tag array on either side yields false, even when both arrays are null.
            if (CloudTags == null || b.CloudTags == null || CloudTags.Length != b.CloudTags.Length)
            {
                return false;
            }

            for (int i = 0; i < CloudTags.Length; i++)
            {
                // The comparison is order-sensitive: tags [A, B] and [B, A] are unequal. A null
                // element in either array throws.
                if (CloudTags[i].Id != b.CloudTags[i].Id || CloudTags[i].Name != b.CloudTags[i].Name)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator ==(CloudDeviceDto a, CloudDeviceDto b)
        {
            // Using "is null" avoids calling this operator recursively. Two nulls are equal; null
            // against a non-null DTO is not.
            if (a is null)
                return b is null;

            return a.Equals(b);
        }

        public static bool operator !=(CloudDeviceDto a, CloudDeviceDto b) => a == b == false;

        public override int GetHashCode() => base.GetHashCode();
    }

    public static class CloudDeviceDtoFactory
    {
        /// <summary>
        /// A null portal object throws. The result carries an empty, non-null tag array, so it can
        /// take part in Equals.
        /// </summary>
        public static CloudDeviceDto MakeCloudDeviceDto(IPortalObject portalObject)
        {
            if (portalObject == null)
            {
                throw new ArgumentNullException(nameof(portalObject));
            }

            return new CloudDeviceDto
            {
                ProjectName = portalObject.Name,
                CloudTags = new CloudTagDto[0]
            };
        }
    }
}
