/* Stand-in for MDxf3LibW.dll, the native DXF renderer that NorraTro calls and
   that can't be had here. It draws nothing and returns 0. */
int DrawDXF(void *hdc, int x, int y, int width, int height, const char *dxfFile,
            int orientation, int leftRight, int upDown, double rotate)
{
    return 0;
}
