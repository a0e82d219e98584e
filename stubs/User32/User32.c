/* A stand-in for PeekMessage from Windows' User32.dll, built as libUser32.so beside the simulator.
 * Mono's message loop is not reachable from here, so it answers "no message" and "a message" on
 * alternate calls: each idle pass of the simulator runs one step and hands the loop back. */
static int MessageWaiting = 1;

/* Returns a Win32 BOOL (a 4-byte int), as the DllImport expects. */
int PeekMessage(void *Msg, void *Window, unsigned int FilterMin, unsigned int FilterMax, unsigned int Flags)
{
    MessageWaiting = !MessageWaiting;
    return MessageWaiting;
}
