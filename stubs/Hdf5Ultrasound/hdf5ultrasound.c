/*
 * Stand-in for Hdf5Ultrasound.dll, the maker's native HDF5 writer of ultrasound RAW files (OVD), which can't be had.
 * A small native replacement exporting the functions that 005's Hdf5Ultrasound.cs imports, with their signatures.
 * It stores the data in a plain layout of its own, not HDF5: a header (magic, chunk sizes, descriptor counts, patch
 * size), the descriptors, then one fixed-size cell per (scan, index) position holding, each with a written flag, the
 * A-scan samples, the A-scan metadata and the C-scans. Cells are written in place, so unwritten cells cost no disk.
 * Built by Minoza.csproj with the system's C compiler into libHdf5Ultrasound.so.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 4)
typedef struct { uint32_t contextId, sampleQuantity, sampleCapacity; float relativeStart, relativeEnd, valueMin, valueMax;
                 int32_t sampleMin, sampleMax; uint16_t gateReference, gateEventType; } AscanDescriptor;
typedef struct { uint32_t contextId, gateId; float relativeStart, relativeEnd, valueMin, valueMax;
                 int32_t sampleMin, sampleMax; uint16_t gateReference, synchroGateEventType; } CscanDescriptor;
typedef struct { uint32_t columnId, pointQuantity, pointCapacity; float valueMin, valueMax; } TfmColumnDescriptor;
#pragma pack(pop)
typedef struct { uint32_t digitalInputQuantity; uint64_t availableDigitalInputMask; } DigitalInputDescriptor;
typedef struct { uint32_t statusMask; float absoluteStart, absoluteEnd; } RawAScan;
typedef struct { uint32_t statusMask; int32_t peak; float positionCrossing, positionPeak; uint64_t absoluteStart, absoluteEnd; } RawCScan;

#define MAGIC "OVDSTUB1"

typedef struct {
    char magic[8];
    int32_t ascanChunk, cscanChunk;
    int32_t ascanCount, cscanCount, tfmCount, digitalInputCount, encoderCount;
    int32_t reserved;
    int64_t scanCells, indexCells;
} Header;

typedef struct {
    FILE *file;
    int readOnly;
    Header header;
    AscanDescriptor *ascans;
    CscanDescriptor *cscans;
    TfmColumnDescriptor *tfms;
    DigitalInputDescriptor *digitalInputs;
    uint32_t *encoders;
} Handle;

enum { ASCAN_FLAG, METADATA_FLAG, CSCAN_FLAG, FLAG_COUNT };

static long DescriptorBytes(const Header *h)
{
    return (long)h->ascanCount * sizeof(AscanDescriptor) + (long)h->cscanCount * sizeof(CscanDescriptor)
         + (long)h->tfmCount * sizeof(TfmColumnDescriptor) + (long)h->digitalInputCount * sizeof(DigitalInputDescriptor)
         + (long)h->encoderCount * sizeof(uint32_t);
}

static long CellBytes(const Header *h)
{
    return FLAG_COUNT * sizeof(int32_t) + (long)h->ascanChunk * sizeof(int16_t) + (long)h->ascanCount * sizeof(RawAScan)
         + (long)h->cscanChunk * sizeof(RawCScan);
}

/* Offset of a part of a cell, or -1 when the cell is outside the patch. */
static long PartOffset(const Handle *h, int64_t scan, int64_t index, int part)
{
    const Header *hd = &h->header;
    if (scan < 0 || index < 0 || scan >= hd->scanCells || index >= (hd->indexCells > 0 ? hd->indexCells : 1))
        return -1;
    long cell = (long)sizeof(Header) + DescriptorBytes(hd) + (long)(scan * (hd->indexCells > 0 ? hd->indexCells : 1) + index) * CellBytes(hd);
    long offset = cell + FLAG_COUNT * sizeof(int32_t);
    if (part == METADATA_FLAG) offset += (long)hd->ascanChunk * sizeof(int16_t);
    if (part == CSCAN_FLAG) offset += (long)hd->ascanChunk * sizeof(int16_t) + (long)hd->ascanCount * sizeof(RawAScan);
    return part < 0 ? cell : offset;
}

static void *Copy(const void *source, size_t bytes)
{
    void *copy = bytes ? malloc(bytes) : NULL;
    if (copy) memcpy(copy, source, bytes);
    return copy;
}

static void FreeDescriptors(Handle *h)
{
    free(h->ascans); free(h->cscans); free(h->tfms); free(h->digitalInputs); free(h->encoders);
    h->ascans = NULL; h->cscans = NULL; h->tfms = NULL; h->digitalInputs = NULL; h->encoders = NULL;
}

static void WriteHeader(Handle *h)
{
    Header *hd = &h->header;
    fseek(h->file, 0, SEEK_SET);
    fwrite(hd, sizeof(Header), 1, h->file);
    fwrite(h->ascans, sizeof(AscanDescriptor), hd->ascanCount, h->file);
    fwrite(h->cscans, sizeof(CscanDescriptor), hd->cscanCount, h->file);
    fwrite(h->tfms, sizeof(TfmColumnDescriptor), hd->tfmCount, h->file);
    fwrite(h->digitalInputs, sizeof(DigitalInputDescriptor), hd->digitalInputCount, h->file);
    fwrite(h->encoders, sizeof(uint32_t), hd->encoderCount, h->file);
    fflush(h->file);
}

static void *ReadArray(FILE *file, size_t size, int32_t count)
{
    void *array = count > 0 ? calloc(count, size) : NULL;
    if (array && fread(array, size, count, file) != (size_t)count) { free(array); return NULL; }
    return array;
}

void *Open(const char *filename, int isReadOnly)
{
    FILE *file = fopen(filename, isReadOnly ? "rb" : "r+b");
    if (!file) return NULL;
    Handle *h = calloc(1, sizeof(Handle));
    h->file = file;
    h->readOnly = isReadOnly;
    if (fread(&h->header, sizeof(Header), 1, file) != 1 || memcmp(h->header.magic, MAGIC, 8) != 0) {
        fclose(file); free(h); return NULL;
    }
    h->ascans = ReadArray(file, sizeof(AscanDescriptor), h->header.ascanCount);
    h->cscans = ReadArray(file, sizeof(CscanDescriptor), h->header.cscanCount);
    h->tfms = ReadArray(file, sizeof(TfmColumnDescriptor), h->header.tfmCount);
    h->digitalInputs = ReadArray(file, sizeof(DigitalInputDescriptor), h->header.digitalInputCount);
    h->encoders = ReadArray(file, sizeof(uint32_t), h->header.encoderCount);
    return h;
}

void *Create(const char *filename, int isOverWritten)
{
    FILE *existing = fopen(filename, "rb");
    if (existing) { fclose(existing); if (!isOverWritten) return NULL; }
    FILE *file = fopen(filename, "w+b");
    if (!file) return NULL;
    Handle *h = calloc(1, sizeof(Handle));
    h->file = file;
    memcpy(h->header.magic, MAGIC, 8);
    h->header.indexCells = 1;
    WriteHeader(h);
    return h;
}

void Close(void *handle)
{
    Handle *h = handle;
    if (!h) return;
    fclose(h->file);
    FreeDescriptors(h);
    free(h);
}

void Initialize(void *handle, int ascanDataChunkSize, int cscanDataChunkSize, AscanDescriptor *ascanDescriptors, int ascanDescriptorCount,
                CscanDescriptor *cscanDescriptors, int cscanDescriptorCount, TfmColumnDescriptor *tfmColumnDescriptors,
                int tfmColumnDescriptorCount, DigitalInputDescriptor *digitalInputDescriptors, int digitalInputDescriptorCount,
                uint32_t *encodersDescriptors, int encodersDescriptorCount)
{
    Handle *h = handle;
    if (!h || h->readOnly) return;
    Header *hd = &h->header;
    FreeDescriptors(h);
    hd->ascanChunk = ascanDataChunkSize;
    hd->cscanChunk = cscanDataChunkSize;
    hd->ascanCount = ascanDescriptorCount;
    hd->cscanCount = cscanDescriptorCount;
    hd->tfmCount = tfmColumnDescriptorCount;
    hd->digitalInputCount = digitalInputDescriptorCount;
    hd->encoderCount = encodersDescriptorCount;
    h->ascans = Copy(ascanDescriptors, ascanDescriptorCount * sizeof(AscanDescriptor));
    h->cscans = Copy(cscanDescriptors, cscanDescriptorCount * sizeof(CscanDescriptor));
    h->tfms = Copy(tfmColumnDescriptors, tfmColumnDescriptorCount * sizeof(TfmColumnDescriptor));
    h->digitalInputs = Copy(digitalInputDescriptors, digitalInputDescriptorCount * sizeof(DigitalInputDescriptor));
    h->encoders = Copy(encodersDescriptors, encodersDescriptorCount * sizeof(uint32_t));
    WriteHeader(h);
}

void SetPatchSize(void *handle, int64_t scanCellCount, int64_t indexCellCount)
{
    Handle *h = handle;
    if (!h || h->readOnly) return; /* a file read keeps the patch it was written with */
    h->header.scanCells = scanCellCount;
    h->header.indexCells = indexCellCount;
    WriteHeader(h);
}

static void WritePart(Handle *h, int64_t scan, int64_t index, int part, const void *data, size_t size, int count, int capacity)
{
    long offset = PartOffset(h, scan, index, part);
    long cell = PartOffset(h, scan, index, -1);
    if (!h || h->readOnly || offset < 0 || count < 0) return;
    if (count > capacity) count = capacity;
    int32_t written = count;
    fseek(h->file, cell + part * (long)sizeof(int32_t), SEEK_SET);
    fwrite(&written, sizeof(written), 1, h->file);
    fseek(h->file, offset, SEEK_SET);
    fwrite(data, size, count, h->file);
}

static int ReadPart(Handle *h, int64_t scan, int64_t index, int part, void *data, size_t size, int count, int capacity)
{
    long offset = h ? PartOffset(h, scan, index, part) : -1;
    int32_t written = 0;
    if (offset < 0) return 0;
    fseek(h->file, PartOffset(h, scan, index, -1) + part * (long)sizeof(int32_t), SEEK_SET);
    if (fread(&written, sizeof(written), 1, h->file) != 1 || written <= 0) return 0;
    if (count > capacity) count = capacity;
    memset(data, 0, size * count);
    fseek(h->file, offset, SEEK_SET);
    return fread(data, size, count < written ? count : written, h->file) > 0;
}

void WriteAScanAt(void *handle, int64_t scanCell, int64_t indexCell, int16_t *ascanData, int ascanDataCount)
{
    Handle *h = handle;
    if (h) WritePart(h, scanCell, indexCell, ASCAN_FLAG, ascanData, sizeof(int16_t), ascanDataCount, h->header.ascanChunk);
}

void WriteAScanMetadataAt(void *handle, int64_t scanCell, int64_t indexCell, RawAScan *ascanData, int ascanMetadataCount)
{
    Handle *h = handle;
    if (h) WritePart(h, scanCell, indexCell, METADATA_FLAG, ascanData, sizeof(RawAScan), ascanMetadataCount, h->header.ascanCount);
}

void WriteCScanAt(void *handle, int64_t scanCell, int64_t indexCell, RawCScan *cscanData, int cscanDataCount)
{
    Handle *h = handle;
    if (h) WritePart(h, scanCell, indexCell, CSCAN_FLAG, cscanData, sizeof(RawCScan), cscanDataCount, h->header.cscanChunk);
}

int ReadAScanAt(void *handle, int64_t scanCell, int64_t indexCell, int16_t *ascanData, int ascanDataCount)
{
    Handle *h = handle;
    return h ? ReadPart(h, scanCell, indexCell, ASCAN_FLAG, ascanData, sizeof(int16_t), ascanDataCount, h->header.ascanChunk) : 0;
}

int ReadAScanMetadataAt(void *handle, int64_t scanCell, int64_t indexCell, RawAScan *ascanData, int ascanMetadataCount)
{
    Handle *h = handle;
    return h ? ReadPart(h, scanCell, indexCell, METADATA_FLAG, ascanData, sizeof(RawAScan), ascanMetadataCount, h->header.ascanCount) : 0;
}

int ReadCScanAt(void *handle, int64_t scanCell, int64_t indexCell, RawCScan *cscanData, int cscanDataCount)
{
    Handle *h = handle;
    return h ? ReadPart(h, scanCell, indexCell, CSCAN_FLAG, cscanData, sizeof(RawCScan), cscanDataCount, h->header.cscanChunk) : 0;
}

void Save(void *handle)
{
    Handle *h = handle;
    if (h && !h->readOnly) WriteHeader(h);
}

uint64_t GetAscanDescriptorCount(void *handle)
{
    Handle *h = handle;
    return h ? (uint64_t)h->header.ascanCount : 0;
}

uint64_t GetCscanDescriptorCount(void *handle)
{
    Handle *h = handle;
    return h ? (uint64_t)h->header.cscanCount : 0;
}

void ReadDescriptors(void *handle, AscanDescriptor *ascanDescriptors, CscanDescriptor *cscanDescriptors)
{
    Handle *h = handle;
    if (!h) return;
    if (ascanDescriptors && h->ascans) memcpy(ascanDescriptors, h->ascans, h->header.ascanCount * sizeof(AscanDescriptor));
    if (cscanDescriptors && h->cscans) memcpy(cscanDescriptors, h->cscans, h->header.cscanCount * sizeof(CscanDescriptor));
}
