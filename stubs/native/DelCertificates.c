/* Stand-in for the maker's DelCertificates.dll (CheckCommon.deleteReg), which clears the
 * certificate entries a Windows CSP leaves in the registry. There is no such registry here, so
 * there is nothing to clear: it reports success. Built by MessageObject.csproj with gcc into
 * libDelCertificates.so. */
int deleteReg(void)
{
    return 1;
}
